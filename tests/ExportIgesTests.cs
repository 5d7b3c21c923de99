/*
 * Drives the plug-in's export commands through the stub command line and checks what they leave in
 * the options table. Each test runs a command by name while a Windows Forms timer replays scripted
 * clicks, drop-down choices and text entry on the most recently opened form, so nested dialogs are
 * worked through in order. Both tests read and change the table reached through the static
 * ExportIgesPlugIn.Instance, and tests in this assembly run one at a time.
 */
[assembly: global::Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace export_IGES.Tests
{
  using global::System;
  using global::System.Collections.Generic;
  using global::System.Linq;
  using global::System.Windows.Forms;
  using global::Rhino;
  using global::Rhino.Commands;
  using global::Xunit;

  public class ExportIgesTests
  {
    const string Simple = "TestExportIGESPlugInSimpleDialog";
    readonly CommandLine host = new CommandLine(typeof(ExportIgesPlugIn).Assembly);

    IgesOptionsTable Table => ExportIgesPlugIn.Instance.OptionsTable;

    // Steps on the top dialog, one a tick; a failed one, or none left, closes it.
    Result? Run(string command, params Action<Form>[] steps)
    {
      Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
      Exception error = null;
      Timer timer = new Timer { Interval = 100, Enabled = true };
      timer.Tick += (sender, e) =>
      {
        // The last open form is taken as the top one, since a nested dialog opens after the form
        // that shows it.
        Form top = Application.OpenForms.Cast<Form>().Last();
        top.BeginInvoke((Action)(() =>
        {
          try
          {
            queue.Dequeue()(top);
          }
          catch (Exception ex)
          {
            // Only the first exception is kept; later ones, such as Dequeue failing on an empty
            // queue while leftover dialogs are closed, are dropped.
            error = error ?? ex;
            top.Close();
          }
        }));
      };
      Result? result = host.Run(command);
      timer.Dispose();
      // The command must finish with no failed step and with every step used; a dialog that closes
      // early leaves steps in the queue.
      Assert.Null(error);
      Assert.Empty(queue);
      return result;
    }

    /// <summary>
    /// Lists controls depth-first, each before its own descendants, so ElementAt in Select counts
    /// drop-downs in the order they were added to the tree.
    /// </summary>
    static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(control => All(control).Prepend(control));

    static Action<Form> Click(string text) => form => All(form).OfType<Button>().Single(button => button.Text == text).PerformClick();

    static Action<Form> Select(int dropDown, int index) => form => All(form).OfType<ComboBox>().ElementAt(dropDown).SelectedIndex = index;

    static Action<Form> Name(string name) => form => All(form).OfType<TextBox>().Single().Text = name;

    [Fact]
    public void SimpleDialogKeepsTheChosenTypeUntilTurnedOff()
    {
      Table.Options.Add(new IgesOptions { Name = "Metric" });
      Assert.Equal(Result.Success, Run(Simple, Select(0, 1), Select(1, 1), Click("Export")));
      Action<Form> showsChoice = form => Assert.Equal(new[] { 1, 1 }, All(form).OfType<ComboBox>().Select(box => box.SelectedIndex));
      Assert.Equal(Result.Cancel, Run(Simple, showsChoice, Select(1, 5), Click("Cancel")));
      Run(Simple, showsChoice, form => All(form).OfType<CheckBox>().Single().Checked = true, Click("Export"));
      Assert.Equal(Result.Success, Run(Simple, Click("OK")));
      // The same lowercase name is expected at index 1 when the flag is false and at -1 when it is
      // true.
      Assert.Equal(new[] { 1, -1 }, new[] { Table.FindOption("metric", false), Table.FindOption("metric", true) });
    }

    [Fact]
    public void TypesEditedInTheDetailedDialogAreKeptOnlyOnOk()
    {
      Run(Simple, Click("Detailed Controls..."), Click("Edit Types..."), Click("New..."), Click("OK"), Click("Cancel"), Click("Edit Types..."), Click("Edit..."), Name("Inch"), Click("OK"), Click("New..."), Name("Metric"), Click("OK"), Click("OK"), Select(0, 1), Select(1, 4), Click("OK"));
      Assert.Equal(new object[] { "Inch", 1, "Metric", 4 }, new object[] { Table.Options[0].Name, Table.OptionIndex, Table.Options[1].Name, Table.Options[1].Units });
    }
  }
}
