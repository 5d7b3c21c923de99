// Stand-in for the host CAD program (the API that the plug-in calls, and a command line) and for
// the Eto members that it calls, as Windows Forms controls: no Eto platform is served.
namespace Rhino
{
  using global::System;
  using global::System.Collections.Generic;
  using global::System.Linq;
  using global::System.Reflection;
  using global::Rhino.Commands;
  using global::Rhino.PlugIns;

  public class RhinoDoc
  {
  }

  public class PersistentSettings : Dictionary<string, object>
  {
    public bool GetBool(string key, bool defaultValue) => TryGetValue(key, out object value) ? (bool)value : defaultValue;

    public void SetBool(string key, bool value) => this[key] = value;

    public void SetInteger(string key, int value) => this[key] = value;
  }

  public class CommandLine
  {
    readonly Command[] commands;

    public CommandLine(Assembly plugIn)
    {
      Type[] types = plugIn.GetTypes();
      Activator.CreateInstance(types.First(type => type.IsSubclassOf(typeof(PlugIn))));
      commands = types.Where(type => type.IsSubclassOf(typeof(Command))).Select(type => (Command)Activator.CreateInstance(type)).ToArray();
    }

    public Result? Run(string englishName) => commands.FirstOrDefault(command => command.EnglishName == englishName)?.Run(new RhinoDoc());

    static void Main(string[] args)
    {
      CommandLine commandLine = new CommandLine(Assembly.LoadFrom(args[0]));
      for (string line; (line = Console.ReadLine()) != null;)
        Console.WriteLine(commandLine.Run(line.Trim())?.ToString() ?? "Unknown command");
    }
  }
}

namespace Rhino.Commands
{
  public enum Result { Success, Cancel }

  public enum RunMode { Interactive }

  [System.Flags]
  public enum Style { Hidden = 1, Transparent = 2 }

  public class CommandStyleAttribute : System.Attribute
  {
    public CommandStyleAttribute(Style styles)
    {
    }
  }

  public abstract class Command
  {
    public abstract string EnglishName { get; }

    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

    internal Result Run(RhinoDoc doc) => RunCommand(doc, RunMode.Interactive);
  }
}

namespace Rhino.PlugIns
{
  public abstract class PlugIn
  {
    public PersistentSettings Settings { get; } = new PersistentSettings();
  }
}

namespace Rhino.Runtime
{
  public static class HostUtils
  {
    public static bool RunningOnWindows => System.Environment.OSVersion.Platform == System.PlatformID.Win32NT;
  }
}

namespace Rhino.UI
{
  public static class Localization
  {
    /// <summary>
    /// Returns the English text unchanged whatever the context id, whereas Rhino looks up a
    /// translation for the current language.
    /// </summary>
    public static string LocalizeString(string english, int contextId) => english;
  }

  public static class EtoExtensions
  {
    /// <summary>
    /// Does nothing here; in Rhino this stores the dialog's position so that it reopens in the same
    /// place.
    /// </summary>
    public static void SavePosition<T>(this Eto.Forms.Dialog<T> dialog)
    {
    }
  }

  public static class RhinoHelp
  {
    /// <summary>
    /// Prints the link to the console, whereas Rhino opens the help page.
    /// </summary>
    public static void Show(string helpLink) => System.Console.WriteLine(helpLink);
  }
}

namespace Eto.Drawing
{
  using WF = global::System.Windows.Forms;

  public struct Size
  {
    public int Width, Height;

    public Size(int width, int height)
    {
      Width = width;
      Height = height;
    }
  }

  public struct Padding
  {
    WF.Padding native;

    public Padding(int all) => native = new WF.Padding(all);

    public Padding(int left, int top, int right, int bottom) => native = new WF.Padding(left, top, right, bottom);

    public static implicit operator WF.Padding(Padding padding) => padding.native;
  }
}

namespace Eto.Forms
{
  using global::System.Collections.Generic;
  using WF = global::System.Windows.Forms;

  public enum TextAlignment
  {
    Right = global::System.Drawing.ContentAlignment.MiddleRight
  }

  public class Label : WF.Label
  {
    public Label() => AutoSize = true;

    public TextAlignment TextAlignment { set => TextAlign = (global::System.Drawing.ContentAlignment)value; }
  }

  public class Button : WF.Button
  {
    public Button() => AutoSize = true;
  }

  public class CheckBox : WF.CheckBox
  {
    public CheckBox() => AutoSize = true;
  }

  public class TextBox : WF.TextBox
  {
  }

  public class DropDown : WF.ComboBox
  {
    public DropDown() => DropDownStyle = WF.ComboBoxStyle.DropDownList;

    public string SelectedKey => (string)SelectedItem;
  }

  public class TableRow
  {
    public List<WF.Control> Cells = new List<WF.Control>();

    public TableRow(params WF.Control[] cells) => Cells.AddRange(cells);

    public static implicit operator TableRow(WF.Control control) => new TableRow(control);
  }

  public class TableLayout : WF.TableLayoutPanel
  {
    public List<TableRow> Rows = new List<TableRow>();
    public Drawing.Size Spacing;

    // Nulls stay empty; Spacing is left to the margins.
    internal TableLayout Build()
    {
      AutoSize = true;
      for (int row = 0; row < Rows.Count; row++)
        for (int column = 0; column < Rows[row]?.Cells.Count; column++)
          if (Rows[row].Cells[column] is WF.Control control)
          {
            (control as TableLayout)?.Build();
            Controls.Add(control, column, row);
          }
      return this;
    }
  }

  public class Dialog<T> : WF.Form
  {
    public Dialog() => AutoSize = true;

    public T Result { get; set; }

    public string Title { set => Text = value; }

    public bool Resizable { set => FormBorderStyle = value ? WF.FormBorderStyle.Sizable : WF.FormBorderStyle.FixedDialog; }

    /// <summary>
    /// Each set adds one more control to the form, whereas setting Content in Eto replaces the
    /// previous content.
    /// </summary>
    public TableLayout Content { set => Controls.Add(value.Build()); }

    public Button DefaultButton { get => (Button)AcceptButton; set => AcceptButton = value; }

    public Button AbortButton { get => (Button)CancelButton; set => CancelButton = value; }

    public void Close(T result)
    {
      Result = result;
      Close();
    }

    public T ShowModal()
    {
      ShowDialog();
      return Result;
    }
  }
}
