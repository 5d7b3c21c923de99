/*
 * A Rhino plug-in that shows IGES export option dialogs built with Eto.Forms, around a table of
 * named option sets that each pair a name with a units index. The plug-in singleton owns that
 * table and its current index, and every dialog reads and writes it through
 * `ExportIgesPlugIn.Instance`, so the plug-in must be constructed before any command or dialog
 * runs. The hidden test commands each open one dialog. The simple dialog can hand off to the
 * detailed dialog, which can open the type editor, which in turn opens the per-type details
 * dialog. Choices persist through the `DontShowDialog`, `UseDetailedDialog` and `CurrentIndex`
 * settings.
 */
namespace export_IGES
{
  using global::System;
  using global::System.Collections.Generic;
  using global::Eto.Drawing;
  using global::Eto.Forms;
  using global::Rhino;
  using global::Rhino.Commands;
  using global::Rhino.PlugIns;
  using global::Rhino.Runtime;
  using global::Rhino.UI;

  [CommandStyle(Style.Hidden | Style.Transparent)]
  public class ExportIgesPlugInEditTypeDetailsCommand : Command
  {
    public override string EnglishName
    {
      get { return "TestExportIGESPlugInEditTypeDetailsDialog"; }
    }
    protected override Result RunCommand( RhinoDoc doc, RunMode mode )
    {
      // A fresh options object has a null name and `Units` 0, so the details dialog opens with an
      // empty name box and the first unit ("Inches") selected.
      IgesOptions opts = new IgesOptions();
      return ExportIgesPlugIn.Instance.ShowEditTypeDetailsDialog(ref opts);
    }
  }

  [CommandStyle(Style.Hidden | Style.Transparent)]
  public class ExportIgesPlugInDetailedDialogCommand : Command
  {
    public override string EnglishName
    {
      get { return "TestExportIGESPlugInDetailedDialog"; }
    }
    protected override Result RunCommand( RhinoDoc doc, RunMode mode )
    {
      // The detailed dialog closes only with Success or Cancel, so any non-Success result is
      // reported as a cancelled command.
      bool rc = IgesDialogResult.Success != ExportIgesPlugIn.Instance.ShowDetailedDialog(IntPtr.Zero, true);
      return rc ? Result.Cancel : Result.Success;
    }
  }

  [CommandStyle(Style.Hidden | Style.Transparent)]
  public class ExportIgesPlugInEditTypesDialogCommand : Command
  {
    public override string EnglishName
    {
      get { return "TestExportIGESPlugInEditTypesDialog"; }
    }
    protected override Result RunCommand( RhinoDoc doc, RunMode mode )
    {
      bool rc = IgesDialogResult.Success != ExportIgesPlugIn.Instance.ShowEditTypesDialog(IntPtr.Zero, true);
      return rc ? Result.Cancel : Result.Success;
    }
  }

  [CommandStyle(Style.Hidden | Style.Transparent)]
  public class ExportIgesPlugInSimpleDialogCommand : Command
  {
    public override string EnglishName
    {
      get { return "TestExportIGESPlugInSimpleDialog"; }
    }
    protected override Result RunCommand( RhinoDoc doc, RunMode mode )
    {
      bool rc = IgesDialogResult.Success != ExportIgesPlugIn.Instance.ShowSimpleDialog(IntPtr.Zero, true);
      return rc ? Result.Cancel : Result.Success;
    }
  }

  /// <summary>
  /// Shown in place of the options dialog once `DontShowDialog` is set; OK yields Success, and any
  /// other way of closing keeps the Cancel set below.
  /// </summary>
  class ExportIgesDisableDialogDialog : Dialog<Result>
  {
    public ExportIgesDisableDialogDialog()
    {
      Title = Localization.LocalizeString("Export IGES", 87);
      Resizable = false;
      Result = Result.Cancel;

      Button okButton = new Button { Text = Localization.LocalizeString("OK", 88) };
      DefaultButton = okButton;
      DefaultButton.Click += (sender, e) => { Close(Result.Success); };

      // The two null cells ahead of the button act as stretching spacers, which pushes OK to the
      // right edge.
      TableLayout okLayout = new TableLayout()
      {
        Padding = new Padding(0, 10, 0, 0),
        Width = 50,
        Rows =
        {
          new TableRow(null, null, DefaultButton)
        }
      };

      Content = new TableLayout()
      {
        Padding = new Padding(10),
        Rows =
        {
          new TableRow { Cells = { new Label { Text = Localization.LocalizeString("The Export IGES options dialog has been turned off.\nTo edit Export IGES options use the Options button on the Export dialog.", 89) } } },
          null,
          null,
          okLayout
        }
      };
    }

    void OnOkButtonClick(object sender, EventArgs e)
    {
      Close(Result.Success);
    }
  }

  class ExportIgesSimpleDialog : Dialog<IgesDialogResult>
  {
    public readonly DropDown UnitsList;
    public readonly DropDown OptionsList;
    public readonly CheckBox CheckDontShowDialog;
    public bool InCommand = false;

    public ExportIgesSimpleDialog()
    {
      Title = Localization.LocalizeString("IGES Export Options", 90);
      Resizable = false;
      Result = IgesDialogResult.Cancel;

      OptionsList = new DropDown();
      // Built by the shared factory so that its item positions match the `Units` values stored in
      // `IgesOptions` and used by the other dialogs.
      UnitsList = ExportIgesPlugIn.UnitsList();

      // Starts from the saved setting, so a user who ticked it before sees it ticked again.
      CheckDontShowDialog = new CheckBox()
      {
        Text = Localization.LocalizeString("Always use these settings.  Do not show this dialog again.", 91),
        Checked = ExportIgesPlugIn.Instance.Settings.GetBool("DontShowDialog", false)
      };

      TableLayout panel = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow { Cells = { OptionsList } }, null,
          new TableRow { Cells = { new TableLayout
          {
            Rows = {
              new TableRow { Cells = {
                new Label { Text = Localization.LocalizeString("IGES Units: ", 37), TextAlignment = TextAlignment.Right }, UnitsList }
              }
            }
          }
          }},null,null,
          new TableRow{Cells={CheckDontShowDialog}}
        }
      };

      // Outside Windows the confirm button reads "Export" and the button row is reversed below,
      // with the confirm button placed last.
      string okButtonLabel = Localization.LocalizeString("OK", 92);
      if (!HostUtils.RunningOnWindows)
        okButtonLabel = Localization.LocalizeString("Export", 93);
      DefaultButton = new Button { Text = okButtonLabel };
      DefaultButton.Click += (sender, e) => OnOk(IgesDialogResult.Success);
      AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 94) };
      AbortButton.Click += (sender, e) => Close(IgesDialogResult.Cancel);

      Button helpButton = new Button { Text = Localization.LocalizeString("Help", 95) };
      helpButton.Click += (sender, e) => CallForHelp();
      Button detailedButton = new Button { Text = Localization.LocalizeString("Detailed Controls...", 96) };
      detailedButton.Click += (sender, e) => DetailedDialog();
      // The leading null cell stretches, keeping the buttons at the right.
      TableRow row = new TableRow(null, DefaultButton, AbortButton, helpButton, detailedButton);
      if (!HostUtils.RunningOnWindows)
        row = new TableRow(null, null, detailedButton, AbortButton, DefaultButton);
      TableLayout buttonsLayout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows = { row }
      };

      Content = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows = { panel, null, null, buttonsLayout }
      };
    }

    /// <summary>
    /// Maps the selected entry back to a table index by name, ignoring case; the first match wins,
    /// so with two entries both named "Default" either selection yields index 0. When no name
    /// matches, the old index is kept, and it is persisted as `CurrentIndex` in either case.
    /// </summary>
    private void SaveListIndex()
    {
      int idx = ExportIgesPlugIn.Instance.OptionsTable.FindOption(OptionsList.SelectedKey, false);
      if (-1 != idx)
      {
        ExportIgesPlugIn.Instance.OptionsTable.OptionIndex = idx;
      }

      ExportIgesPlugIn.Instance.Settings.SetInteger("CurrentIndex", ExportIgesPlugIn.Instance.OptionsTable.OptionIndex);
    }

    /// <summary>
    /// The index must be saved before `Close`, because `ShowOptionsDialog` writes the chosen units
    /// into `Options[OptionIndex]` after the modal returns, and that write must land on the newly
    /// selected option.
    /// </summary>
    void OnOk(IgesDialogResult result)
    {
      EtoExtensions.SavePosition(this);
      SaveListIndex();
      ExportIgesPlugIn.Instance.Settings.SetBool("DontShowDialog", CheckDontShowDialog.Checked == true);
      Close(result);
    }

    /// <summary>
    /// Saves like OK but closes with `ShowDetailedDialog`; `ShowSimpleDialog` treats that as
    /// non-Cancel, stores the units, and then opens the detailed dialog.
    /// </summary>
    void DetailedDialog()
    {
      ExportIgesPlugIn.Instance.Settings.SetBool("UseDetailedDialog", true);
      OnOk(IgesDialogResult.ShowDetailedDialog);
    }

    void CallForHelp()
    {
      UnsafeNativeMethods.CallIgesHelp();
    }

    void OnOkButtonClick(object sender, EventArgs e)
    {
      OnOk(IgesDialogResult.Success);
    }

    void OnCancelButtonClick(object sender, EventArgs e)
    {
      Close(IgesDialogResult.Cancel);
    }

    void OnHelpButtonClick(object sender, EventArgs e)
    {
      CallForHelp();
    }

    void OnDetailedButtonClick(object sender, EventArgs e)
    {
      DetailedDialog();
    }
  }

  /// <summary>
  /// `ShowDetailedDialog` is produced only by the simple dialog, and `ShowSimpleDialog` resolves it
  /// before returning.
  /// </summary>
  public enum IgesDialogResult
  {
    Success = 0,
    Cancel,
    ShowDetailedDialog
  }

  public class IgesOptions
  {
    public string Name;
    /// <summary>
    /// Position in the list built by `UnitsList`, so 0 is Inches, 1 is Millimeters, and so on up to
    /// 9 for Microinches.
    /// </summary>
    public int Units;
  }

  public class IgesOptionsTable
  {
    /// <summary>
    /// Starts with one "Default" entry with units 0, so an `OptionIndex` of 0 is valid from the
    /// first use.
    /// </summary>
    public List<IgesOptions> Options = new List<IgesOptions> { new IgesOptions { Name = Localization.LocalizeString("Default", 97) } };
    /// <summary>
    /// Used as an unchecked index into `Options` by `ShowOptionsDialog`, so it must stay within the
    /// list's bounds.
    /// </summary>
    public int OptionIndex;

    /// <summary>
    /// Returns the position of the first matching name, or -1 when there is none.
    /// </summary>
    public int FindOption(string name, bool caseSensitive)
    {
      return Options.FindIndex(opts => string.Equals(opts.Name, name, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
    }
  }

  static class UnsafeNativeMethods
  {
    public static void CallIgesHelp()
    {
      RhinoHelp.Show("iges-export");
    }
  }

  public class ExportIgesPlugIn : PlugIn
  {
    public readonly IgesOptionsTable OptionsTable = new IgesOptionsTable();

    public ExportIgesPlugIn()
    {
      // Every dialog reaches the plug-in through this static, which is set only here.
      Instance = this;
    }

    public static ExportIgesPlugIn Instance { get; private set; }

    public static DropDown UnitsList()
    {
      DropDown list = new DropDown();
      // The order fixes the stored `Units` values, and localization ids run consecutively from 98,
      // so "Millimeters" at i = 1 uses 99.
      string[] units = { "Inches", "Millimeters", "Feet", "Miles", "Meters", "Kilometers", "Mils", "Microns", "Centimeters", "Microinches" };
      for (int i = 0; i < units.Length; i++)
        list.Items.Add(Localization.LocalizeString(units[i], 98 + i));
      return list;
    }

    /// <summary>
    /// Rebuilds the list from scratch and applies the selection only after all names are added.
    /// </summary>
    internal static void FillOptionsList(DropDown list, List<IgesOptions> options, int selectedIndex)
    {
      list.Items.Clear();
      options.ForEach(opts => list.Items.Add(opts.Name));
      list.SelectedIndex = selectedIndex;
    }

    public IgesDialogResult ShowSimpleDialog(IntPtr parent, bool inCommand)
    {
      // Inside a command with the dialog turned off, only the notice is shown, and it reports
      // Success only when its OK is clicked.
      if (inCommand && Settings.GetBool("DontShowDialog", false))
        return Result.Success == new ExportIgesDisableDialogDialog().ShowModal() ? IgesDialogResult.Success : IgesDialogResult.Cancel;
      ExportIgesSimpleDialog dialog = new ExportIgesSimpleDialog { InCommand = inCommand };
      IgesDialogResult rc = ShowOptionsDialog(dialog, dialog.OptionsList, dialog.UnitsList);
      // When the user chose "Detailed Controls...", the detailed dialog's result replaces the
      // simple dialog's result.
      return IgesDialogResult.ShowDetailedDialog == rc ? ShowDetailedDialog(parent, inCommand) : rc;
    }

    public IgesDialogResult ShowDetailedDialog(IntPtr parent, bool inCommand)
    {
      ExportIgesDetailedDialog dialog = new ExportIgesDetailedDialog();
      return ShowOptionsDialog(dialog, dialog.OptionsList, dialog.UnitsList);
    }

    /// <summary>
    /// Fills both lists from the current option and shows the dialog modally. On any result other
    /// than Cancel, the units selection is written into the option at `OptionIndex`, which the
    /// dialog's OK path may have changed. For example, with options [Default, Metric], selecting
    /// Metric and Millimeters sets `OptionIndex` to 1 and `Options[1].Units` to 1.
    /// </summary>
    IgesDialogResult ShowOptionsDialog(Dialog<IgesDialogResult> dialog, DropDown optionsList, DropDown unitsList)
    {
      FillOptionsList(optionsList, OptionsTable.Options, OptionsTable.OptionIndex);
      unitsList.SelectedIndex = OptionsTable.Options[OptionsTable.OptionIndex].Units;
      IgesDialogResult rc = dialog.ShowModal();
      if (IgesDialogResult.Cancel != rc)
        OptionsTable.Options[OptionsTable.OptionIndex].Units = unitsList.SelectedIndex;
      return rc;
    }

    public IgesDialogResult ShowEditTypesDialog(IntPtr parent, bool inCommand)
    {
      ExportIgesEditTypesDialog dialog = new ExportIgesEditTypesDialog();
      // Only OK swaps in the dialog's copy; Cancel leaves the table's list untouched.
      if (IgesDialogResult.Success == dialog.ShowModal())
        OptionsTable.Options = dialog.Options;
      // `Result` holds the value the dialog closed with, which is Cancel unless OK was clicked.
      return dialog.Result;
    }

    public Result ShowEditTypeDetailsDialog(ref IgesOptions opts)
    {
      ExportIgesEditTypeDetailsDialog dialog = new ExportIgesEditTypeDetailsDialog();
      dialog.NameBox.Text = opts.Name;
      dialog.UnitsList.SelectedIndex = opts.Units;
      if (IgesDialogResult.Cancel == dialog.ShowModal())
        return Result.Cancel;
      // A new object is assigned rather than the caller's object being edited, so entries shared
      // with the table's list are never changed in place.
      opts = new IgesOptions { Name = dialog.NameBox.Text, Units = dialog.UnitsList.SelectedIndex };
      return Result.Success;
    }
  }

  /// <summary>
  /// Base dialog whose OK and Cancel close with Success and Cancel; Cancel is also the result when
  /// the window is closed any other way. Subclasses lay out their content through `SetRows` in
  /// their constructors.
  /// </summary>
  class ExportIgesOkCancelDialog : Dialog<IgesDialogResult>
  {
    protected ExportIgesOkCancelDialog(string title)
    {
      Title = title;
      Resizable = false;
      Result = IgesDialogResult.Cancel;
      DefaultButton = new Button { Text = Localization.LocalizeString("OK", 108) };
      DefaultButton.Click += (sender, e) => Close(IgesDialogResult.Success);
      AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 109) };
      AbortButton.Click += (sender, e) => Close(IgesDialogResult.Cancel);
    }

    protected void SetRows(params TableRow[] rows)
    {
      TableLayout layout = new TableLayout { Padding = new Padding(10), Spacing = new Size(5, 5) };
      layout.Rows.AddRange(rows);
      // The OK/Cancel row is always appended after the caller's rows.
      layout.Rows.Add(new TableLayout { Rows = { new TableRow(null, DefaultButton, AbortButton) } });
      Content = layout;
    }
  }

  class ExportIgesDetailedDialog : ExportIgesOkCancelDialog
  {
    public readonly DropDown OptionsList = new DropDown();
    public readonly DropDown UnitsList = ExportIgesPlugIn.UnitsList();

    public ExportIgesDetailedDialog()
      : base(Localization.LocalizeString("IGES Export Detailed Options", 110))
    {
      Button editTypesButton = new Button { Text = Localization.LocalizeString("Edit Types...", 111) };
      // Editing types can only replace or add entries, so the previously selected index still
      // exists when the list is refilled.
      editTypesButton.Click += (sender, e) =>
      {
        ExportIgesPlugIn.Instance.ShowEditTypesDialog(IntPtr.Zero, false);
        ExportIgesPlugIn.FillOptionsList(OptionsList, ExportIgesPlugIn.Instance.OptionsTable.Options, OptionsList.SelectedIndex);
      };
      // Records the selected position directly into the table and settings, unlike the simple
      // dialog, which matches by name.
      DefaultButton.Click += (sender, e) =>
      {
        ExportIgesPlugIn.Instance.OptionsTable.OptionIndex = OptionsList.SelectedIndex;
        ExportIgesPlugIn.Instance.Settings.SetInteger("CurrentIndex", OptionsList.SelectedIndex);
      };
      SetRows(new TableRow(OptionsList, editTypesButton), new TableRow(new Label { Text = Localization.LocalizeString("IGES Units: ", 112) }, UnitsList));
    }
  }

  class ExportIgesEditTypesDialog : ExportIgesOkCancelDialog
  {
    // A copy: Cancel leaves the table as it was.
    public readonly List<IgesOptions> Options = new List<IgesOptions>(ExportIgesPlugIn.Instance.OptionsTable.Options);
    readonly DropDown typesList = new DropDown();

    public ExportIgesEditTypesDialog()
      : base(Localization.LocalizeString("Edit IGES Types", 113))
    {
      ExportIgesPlugIn.FillOptionsList(typesList, Options, ExportIgesPlugIn.Instance.OptionsTable.OptionIndex);
      Button newButton = new Button { Text = Localization.LocalizeString("New...", 114) };
      // Passing `Count` makes `EditType` append a new entry instead of replacing one.
      newButton.Click += (sender, e) => EditType(Options.Count);
      Button editButton = new Button { Text = Localization.LocalizeString("Edit...", 115) };
      editButton.Click += (sender, e) => EditType(typesList.SelectedIndex);
      SetRows(new TableRow(typesList, newButton, editButton));
    }

    /// <summary>
    /// An index inside the list edits that entry, and any other index adds a new one. For example,
    /// with a count of 2, New passes 2 and starts from a blank option; if confirmed, it is added
    /// and the list is refilled with the new entry at index 2 selected.
    /// </summary>
    void EditType(int index)
    {
      IgesOptions opts = index < Options.Count ? Options[index] : new IgesOptions();
      if (Rhino.Commands.Result.Success != ExportIgesPlugIn.Instance.ShowEditTypeDetailsDialog(ref opts))
        return;
      if (index < Options.Count)
        Options[index] = opts;
      else
        Options.Add(opts);
      ExportIgesPlugIn.FillOptionsList(typesList, Options, index);
    }
  }

  class ExportIgesEditTypeDetailsDialog : ExportIgesOkCancelDialog
  {
    /// <summary>
    /// Public so that `ShowEditTypeDetailsDialog` can preset the fields before showing the dialog
    /// and read them back after OK.
    /// </summary>
    public readonly TextBox NameBox = new TextBox();
    public readonly DropDown UnitsList = ExportIgesPlugIn.UnitsList();

    public ExportIgesEditTypeDetailsDialog()
      : base(Localization.LocalizeString("IGES Type Details", 116))
    {
      SetRows(
        new TableRow(new Label { Text = Localization.LocalizeString("Name: ", 117) }, NameBox),
        new TableRow(new Label { Text = Localization.LocalizeString("IGES Units: ", 118) }, UnitsList));
    }
  }
}
