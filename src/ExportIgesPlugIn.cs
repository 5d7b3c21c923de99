namespace export_IGES
{
  using global::System;
  using global::System.Collections.Generic;
  using global::System.IO;
  using global::System.Runtime;
  using global::System.Text;
  using global::Eto.Drawing;
  using global::Eto.Forms;
  using global::Rhino;
  using global::Rhino.Commands;
  using global::Rhino.DocObjects;
  using global::Rhino.Input.Custom;
  using global::Rhino.Geometry;
  using global::Rhino.PlugIns;
  using global::Rhino.Runtime;
  using global::Rhino.UI;

  /// <summary>
  /// Hidden keeps this test command out of the command list. Transparent lets it run while another
  /// command is active.
  /// </summary>
  [CommandStyle(Style.Hidden | Style.Transparent)]
  public class ExportIgesPlugInEditTypeDetailsCommand : Command
  {
    public override string EnglishName
    {
      get { return "TestExportIGESPlugInEditTypeDetailsDialog"; }
    }
    protected override Result RunCommand( RhinoDoc doc, RunMode mode )
    {
      IgesOptions opts = new IgesOptions();
      // The options object is passed by ref, so the dialog may replace it. The dialog's Result is
      // returned unchanged.
      Result rc = ExportIgesPlugIn.Instance.ShowEditTypeDetailsDialog(ref opts);

      return rc;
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
      // Any nonzero value from the dialog call is reported as Cancel, so only a zero value counts
      // as Success.
      bool rc = 0 != (int)ExportIgesPlugIn.Instance.ShowDetailedDialog(IntPtr.Zero, true);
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
      // Any nonzero value is reported as Cancel, so only zero maps to Success.
      bool rc = 0 != (int)ExportIgesPlugIn.Instance.ShowEditTypesDialog(IntPtr.Zero, true);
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
      // Any nonzero value is reported as Cancel, so only zero maps to Success.
      bool rc = 0 != (int)ExportIgesPlugIn.Instance.ShowSimpleDialog(IntPtr.Zero, true);
      return rc ? Result.Cancel : Result.Success;
    }
  }

  class ExportIgesDisableDialogDialog : Dialog<Result>
  {
    public ExportIgesDisableDialogDialog()
    {
      Title = Localization.LocalizeString("Export IGES", 87);
      Resizable = false;
      // The default result is Cancel, so closing the window any way other than the OK button
      // reports Cancel.
      Result = Result.Cancel;

      Button okButton = new Button { Text = Localization.LocalizeString("OK", 88) }; ;
      DefaultButton = okButton;
      DefaultButton.Click += (sender, e) => { Close(Result.Success); };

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
    public bool BInCommand = false;

    public ExportIgesSimpleDialog()
    {
      Title = Localization.LocalizeString("IGES Export Options", 90);
      Resizable = false;
      // The default result is Cancel, so closing from the title bar reports Cancel and nothing is
      // saved.
      Result = IgesDialogResult.Cancel;

      OptionsList = new DropDown();
      UnitsList = ExportIgesPlugIn.UnitsList();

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

      string okButtonLabel = Localization.LocalizeString("OK", 92);
      // Off Windows the confirm button reads "Export", because the dialog sits inside the export
      // flow.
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
      TableRow row = new TableRow(null, DefaultButton, AbortButton, helpButton, detailedButton);
      // Off Windows the button order is reversed so the default button comes last. Help is left
      // out of this row.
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

    private void SaveListIndex()
    {
      // A return of -1 means the selected key matched no option set. In that case the previous
      // OptionIndex is kept.
      int idx = ExportIgesPlugIn.Instance.OptionsTable.FindOption(OptionsList.SelectedKey, false);
      if (-1 != idx)
      {
        ExportIgesPlugIn.Instance.OptionsTable.OptionIndex = idx;
      }

      // The index is written even when the selection is unchanged or unmatched, so the stored
      // value always equals the table's current index.
      ExportIgesPlugIn.Instance.Settings.SetInteger("CurrentIndex", ExportIgesPlugIn.Instance.OptionsTable.OptionIndex);
    }

    void OnOk(IgesDialogResult result)
    {
      // The position is saved before Close, while the window still exists.
      EtoExtensions.SavePosition(this);
      SaveListIndex();
      // Checked is a nullable bool. Comparing with true stores false for an indeterminate box.
      ExportIgesPlugIn.Instance.Settings.SetBool("DontShowDialog", CheckDontShowDialog.Checked == true);
      Close(result);
    }

    void DetailedDialog()
    {
      // The flag is set before OnOk so it is stored along with the selection and checkbox. The
      // caller then receives ShowDetailedDialog, not Success, and can open the detailed dialog.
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
}
