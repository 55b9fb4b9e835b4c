/*
 * Builds the window's controls entirely in code and shows the outcome of a license extension.
 * InitializeComponent creates the controls held in the fields and attaches their handlers. It then
 * places each area in a row of gridMain or gridUnInstall and hides the panels that handlers reveal
 * later, with AddRows supplying the auto-sized rows. ShowExtendLicenseResult fills the extension
 * result panel from lblMessage, lblMessage2, lblprogressbool and resultExtended, which it reads
 * but does not set. The short helpers push fixed texts, and progress values of 25, 50 and 100, to
 * the extension panel through UpdateProgress and SetProgressBarValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Security.Principal;
using System.Security.Cryptography;
using brandui;
using System.Windows.Interop;
using System.ComponentModel;
using System.Windows.Media.Effects;
using System.IO.Compression;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Diagnostics.Contracts;
using System.Management;

namespace DraleVel
{
    public partial class UnInstallWindow : Window
    {
        #region Layout

        /// <summary>
        /// These fields are null until InitializeComponent assigns them. The handlers it attaches
        /// can only fire after that.
        /// </summary>
        internal Border border1;
        internal Grid gridMain;
        internal Grid parentgridLogin;
        internal Border borderlogin;
        internal Grid gridLogin;
        internal TextBox txtUsername;
        internal PasswordBox txtPassword;
        internal Button loginbutton;
        internal Label lblValidation;
        internal Grid parentgridUpdateFailed;
        internal Border border222;
        internal Grid gridUpdateFailed;
        internal Label lblgridUpdateFailed;
        internal TextBlock lblUpdateFailed;
        internal Button UpdatedSetupDownloadLink;
        internal TextBlock lblUpdateFailed1;
        internal Grid parentgridTransferLic;
        internal Border border111;
        internal Grid gridTransferLic;
        internal Label lblExportTransfer;
        internal Button btn_transfer_lic;
        internal RichTextBox RichTextLog;
        internal StackPanel StackPanelFinishTransfer;
        internal Button FinishTransfer;
        internal Button OpenIxdeRoELLT;
        internal Button btnSaveFinishTransfer;
        internal Grid alluninstallbuttons;
        internal Border border11;
        internal Grid gridUnInstall;
        internal Grid gridExtendLic;
        /// <summary>
        /// First column of gridExtendLic; InitializeComponent adds a second, Auto-width column that
        /// gridExtendLic1 occupies across all three rows.
        /// </summary>
        internal ColumnDefinition RegisterColumn;
        internal Label lbl_register;
        internal Label lbl_register_;
        internal Label lbl_registered;
        internal TextBox lbl_registered_serialno;
        internal Label lbl_registered_;
        internal Grid gridExtendLic1;
        internal Button btn_ExtendLic;
        internal TextBlock lbl_extend;
        /// <summary>
        /// Holds the progress panel and the result panel in one cell. LicenseExtendLabel is added
        /// last, so it renders over stackPanelextenlic, and ShowExtendLicenseResult swaps which of
        /// them is visible.
        /// </summary>
        internal Grid gridextendlicprogress;
        internal Border borderuextendlic;
        internal StackPanel stackPanelextenlic;
        internal Label lblExtendLicense;
        internal Label lbl_ExtendLicProgress;
        internal ProgressBar progressBarExtendLic;
        internal StackPanel LicenseExtendLabel;
        internal Label lbl_ExtendLicMessage;
        /// <summary>
        /// Starts Collapsed rather than Hidden, so it takes no space until ShowExtendLicenseResult
        /// has a second message for it.
        /// </summary>
        internal Label lbl_ExtendLicMessage2;
        internal Button LicenseExtendLabelClose;
        internal StackPanel speedtestprogress;
        internal ProgressBar progressBarReg;
        internal Grid gridOpenIxdeRoApp;
        internal ColumnDefinition lbluninstallColumn;
        internal Label lbl_uninstall;
        internal Grid griduninstallopencadapp;
        internal Button btn_startapp;
        internal Label lbl_startapp;
        internal StackPanel lblUninstallRadioButtons;
        internal RadioButton radioUninstallthisComputer;
        internal RadioButton radioUninstallOtherComputer;
        internal Grid griduninstall;
        internal Border border12;
        internal StackPanel stackpanelyesno;
        internal Label lbl_Status;
        internal Label lbl_Status2;
        internal Button btn_yes;
        internal Button btn_no;
        internal Grid griduninstallprogress;
        internal Border borderu1;
        internal StackPanel stackPanel1;
        internal Label lblUninstall;
        internal Label lbl_Progress;
        internal ProgressBar progressBar1;
        internal StackPanel lbl_lictransfer;
        internal StackPanel lblRadioButtons;
        internal RadioButton radiothisComputer;
        internal RadioButton radioOtherComputer;
        internal RadioButton radioOtherComputerNoInternet;
        /// <summary>
        /// Sits alone in lbl_lictransfer, a StackPanel placed in row 1 of gridUnInstall next to the
        /// transfer radio buttons.
        /// </summary>
        internal Button BtnMore;
        internal Label lbl_repair;
        internal Button FinishTransferRepair;
        internal Button OpenIxdeRoELLTRepair;
        internal Label lblCheckForUpdates;
        internal Button FinishUpdates;
        internal Button OpenIxdeRoELLTUpdates;
        /// <summary>
        /// Shares row 2 of gridMain with the login, update-failed, transfer, uninstall and
        /// registration areas. Which one is seen depends only on the Visibility that handlers set.
        /// </summary>
        internal Grid parentUpdater;
        internal Border border0111;
        internal Grid gridUpdate;
        internal Grid gridUpdating;
        internal Label lblTitle;
        internal Label lblStatus;
        internal ProgressBar progressBar2;
        internal Label lblLog;
        internal Grid gridcheckforupdate;
        internal Label lbllabel1;
        internal Label lbllblInfo;
        internal Label lbyesno;
        internal Button btn_update_yes;
        internal Button btn_update_no;
        /// <summary>
        /// The button row puts each button at a left margin of 12 + 140 × max(i − 1, 0). Index 0
        /// (this button) and index 1 (btn_register) both land at 12, and index 2 lands at 152, up
        /// to 572 for index 5.
        /// </summary>
        internal Button btn_registered;
        internal Button btn_register;
        internal Button btn_transfer;
        internal Button btn_repair;
        internal Button btn_check_updates;
        internal Button btn_uninstall;
        internal Grid grid_Buttons;
        internal Label lblcompiledate;
        internal Label lblVersion;
        internal Label lblhyperlink;
        internal Hyperlink hyperlink;
        internal Grid grid_Top;
        internal Button btn_Exit;
        internal Image vvslogo;
        internal Label lbl_main;
        internal Label lbl_main1;
        internal Label lbl_main2;
        internal Grid gridRegistera;
        internal Label lbl_Header;

        /// <summary>
        /// Builds the visual tree and wires handlers in one pass, then sets the texts, the rows and
        /// the starting visibility. Order of Children.Add matters: in a Grid, later children render
        /// above earlier ones in the same cell. FinishTransferRepair and
        /// FinishUpdates share FinishTransfer_Click, and the three OpenIxdeRoELLT buttons share
        /// one handler. The Hyperlink is an inline element, so it is hosted in a TextBlock.
        /// </summary>
        public void InitializeComponent()
        {
            Loaded += Window_Loaded;
            ContentRendered += Window_ContentRendered;
            KeyDown += Window_KeyDown;
            KeyUp += Window_KeyUp;

            border1 = new Border();
            gridMain = new Grid();
            border1.Child = gridMain;
            Content = border1;

            // login
            parentgridLogin = new Grid();
            borderlogin = new Border();
            gridLogin = new Grid();
            txtUsername = new TextBox();
            txtUsername.LostFocus += txtUsername_LostFocus;
            txtPassword = new PasswordBox();
            txtPassword.PasswordChanged += txtPassword_PasswordChanged;
            txtPassword.KeyUp += txtPassword_KeyUp;
            loginbutton = new Button();
            loginbutton.Click += loginbutton_Click;
            lblValidation = new Label();
            gridLogin.Children.Add(txtUsername);
            gridLogin.Children.Add(txtPassword);
            gridLogin.Children.Add(loginbutton);
            gridLogin.Children.Add(lblValidation);
            borderlogin.Child = gridLogin;
            parentgridLogin.Children.Add(borderlogin);
            gridMain.Children.Add(parentgridLogin);

            // update failed
            parentgridUpdateFailed = new Grid();
            border222 = new Border();
            gridUpdateFailed = new Grid();
            lblgridUpdateFailed = new Label();
            lblUpdateFailed = new TextBlock();
            UpdatedSetupDownloadLink = new Button();
            UpdatedSetupDownloadLink.Click += UpdatedSetupDownloadLink_Click;
            lblUpdateFailed1 = new TextBlock();
            gridUpdateFailed.Children.Add(lblgridUpdateFailed);
            gridUpdateFailed.Children.Add(lblUpdateFailed);
            gridUpdateFailed.Children.Add(UpdatedSetupDownloadLink);
            gridUpdateFailed.Children.Add(lblUpdateFailed1);
            border222.Child = gridUpdateFailed;
            parentgridUpdateFailed.Children.Add(border222);
            gridMain.Children.Add(parentgridUpdateFailed);

            // license transfer
            parentgridTransferLic = new Grid();
            border111 = new Border();
            gridTransferLic = new Grid();
            lblExportTransfer = new Label();
            btn_transfer_lic = new Button();
            btn_transfer_lic.Click += btn_transfer_lic_Click;
            RichTextLog = new RichTextBox();
            StackPanelFinishTransfer = new StackPanel();
            FinishTransfer = new Button();
            FinishTransfer.Click += FinishTransfer_Click;
            OpenIxdeRoELLT = new Button();
            OpenIxdeRoELLT.Click += OpenIxdeRoELLT_Click;
            btnSaveFinishTransfer = new Button();
            btnSaveFinishTransfer.Click += btnSave_Click;
            StackPanelFinishTransfer.Children.Add(FinishTransfer);
            StackPanelFinishTransfer.Children.Add(OpenIxdeRoELLT);
            StackPanelFinishTransfer.Children.Add(btnSaveFinishTransfer);
            gridTransferLic.Children.Add(lblExportTransfer);
            gridTransferLic.Children.Add(btn_transfer_lic);
            gridTransferLic.Children.Add(RichTextLog);
            gridTransferLic.Children.Add(StackPanelFinishTransfer);
            border111.Child = gridTransferLic;
            parentgridTransferLic.Children.Add(border111);
            gridMain.Children.Add(parentgridTransferLic);

            // uninstall, registration and extension
            alluninstallbuttons = new Grid();
            border11 = new Border();
            gridUnInstall = new Grid();
            border11.Child = gridUnInstall;
            alluninstallbuttons.Children.Add(border11);
            gridMain.Children.Add(alluninstallbuttons);

            gridExtendLic = new Grid();
            RegisterColumn = new ColumnDefinition();
            gridExtendLic.ColumnDefinitions.Add(RegisterColumn);
            lbl_register = new Label();
            lbl_register_ = new Label();
            lbl_registered = new Label();
            lbl_registered_serialno = new TextBox();
            lbl_registered_ = new Label();
            gridExtendLic1 = new Grid();
            btn_ExtendLic = new Button();
            btn_ExtendLic.Click += btn_ExtendLic_Click;
            lbl_extend = new TextBlock();
            gridExtendLic1.Children.Add(btn_ExtendLic);
            gridExtendLic1.Children.Add(lbl_extend);
            gridExtendLic.Children.Add(lbl_register);
            gridExtendLic.Children.Add(lbl_register_);
            gridExtendLic.Children.Add(lbl_registered);
            gridExtendLic.Children.Add(lbl_registered_serialno);
            gridExtendLic.Children.Add(lbl_registered_);
            gridExtendLic.Children.Add(gridExtendLic1);
            gridUnInstall.Children.Add(gridExtendLic);

            gridextendlicprogress = new Grid();
            borderuextendlic = new Border();
            stackPanelextenlic = new StackPanel();
            lblExtendLicense = new Label();
            lbl_ExtendLicProgress = new Label();
            progressBarExtendLic = new ProgressBar();
            stackPanelextenlic.Children.Add(lblExtendLicense);
            stackPanelextenlic.Children.Add(lbl_ExtendLicProgress);
            stackPanelextenlic.Children.Add(progressBarExtendLic);
            LicenseExtendLabel = new StackPanel();
            lbl_ExtendLicMessage = new Label();
            lbl_ExtendLicMessage2 = new Label();
            LicenseExtendLabelClose = new Button();
            LicenseExtendLabelClose.Click += LicenseExtendLabelClose_Click;
            LicenseExtendLabel.Children.Add(lbl_ExtendLicMessage);
            LicenseExtendLabel.Children.Add(lbl_ExtendLicMessage2);
            LicenseExtendLabel.Children.Add(LicenseExtendLabelClose);
            gridextendlicprogress.Children.Add(borderuextendlic);
            gridextendlicprogress.Children.Add(stackPanelextenlic);
            gridextendlicprogress.Children.Add(LicenseExtendLabel);
            gridUnInstall.Children.Add(gridextendlicprogress);

            speedtestprogress = new StackPanel();
            progressBarReg = new ProgressBar();
            speedtestprogress.Children.Add(progressBarReg);
            gridUnInstall.Children.Add(speedtestprogress);

            gridOpenIxdeRoApp = new Grid();
            lbluninstallColumn = new ColumnDefinition();
            gridOpenIxdeRoApp.ColumnDefinitions.Add(lbluninstallColumn);
            lbl_uninstall = new Label();
            griduninstallopencadapp = new Grid();
            btn_startapp = new Button();
            btn_startapp.Click += btn_startapp_Click;
            lbl_startapp = new Label();
            griduninstallopencadapp.Children.Add(btn_startapp);
            griduninstallopencadapp.Children.Add(lbl_startapp);
            lblUninstallRadioButtons = new StackPanel();
            radioUninstallthisComputer = new RadioButton();
            radioUninstallthisComputer.Checked += radioUninstallthisComputer_Checked;
            radioUninstallOtherComputer = new RadioButton();
            radioUninstallOtherComputer.Checked += radioUninstallOtherComputer_Checked;
            lblUninstallRadioButtons.Children.Add(radioUninstallthisComputer);
            lblUninstallRadioButtons.Children.Add(radioUninstallOtherComputer);
            gridOpenIxdeRoApp.Children.Add(lbl_uninstall);
            gridOpenIxdeRoApp.Children.Add(griduninstallopencadapp);
            gridOpenIxdeRoApp.Children.Add(lblUninstallRadioButtons);
            gridUnInstall.Children.Add(gridOpenIxdeRoApp);

            griduninstall = new Grid();
            border12 = new Border();
            stackpanelyesno = new StackPanel();
            lbl_Status = new Label();
            lbl_Status2 = new Label();
            btn_yes = new Button();
            btn_yes.Click += btn_yes_Click;
            btn_no = new Button();
            btn_no.Click += btn_no_Click;
            stackpanelyesno.Children.Add(lbl_Status);
            stackpanelyesno.Children.Add(lbl_Status2);
            stackpanelyesno.Children.Add(btn_yes);
            stackpanelyesno.Children.Add(btn_no);
            border12.Child = stackpanelyesno;
            griduninstall.Children.Add(border12);
            gridUnInstall.Children.Add(griduninstall);

            griduninstallprogress = new Grid();
            borderu1 = new Border();
            stackPanel1 = new StackPanel();
            lblUninstall = new Label();
            lbl_Progress = new Label();
            progressBar1 = new ProgressBar();
            stackPanel1.Children.Add(lblUninstall);
            stackPanel1.Children.Add(lbl_Progress);
            stackPanel1.Children.Add(progressBar1);
            borderu1.Child = stackPanel1;
            griduninstallprogress.Children.Add(borderu1);
            gridUnInstall.Children.Add(griduninstallprogress);

            lbl_lictransfer = new StackPanel();
            lblRadioButtons = new StackPanel();
            radiothisComputer = new RadioButton();
            radiothisComputer.Checked += radiothisComputer_Checked;
            radioOtherComputer = new RadioButton();
            radioOtherComputer.Checked += radioOtherComputer_Checked;
            radioOtherComputerNoInternet = new RadioButton();
            radioOtherComputerNoInternet.Checked += radioOtherComputerNoInternet_Checked;
            lblRadioButtons.Children.Add(radiothisComputer);
            lblRadioButtons.Children.Add(radioOtherComputer);
            lblRadioButtons.Children.Add(radioOtherComputerNoInternet);
            BtnMore = new Button();
            BtnMore.Click += BtnMore_Click;
            gridUnInstall.Children.Add(lblRadioButtons);
            lbl_lictransfer.Children.Add(BtnMore);
            gridUnInstall.Children.Add(lbl_lictransfer);

            lbl_repair = new Label();
            FinishTransferRepair = new Button();
            FinishTransferRepair.Click += FinishTransfer_Click;
            OpenIxdeRoELLTRepair = new Button();
            OpenIxdeRoELLTRepair.Click += OpenIxdeRoELLT_Click;
            gridUnInstall.Children.Add(lbl_repair);
            gridUnInstall.Children.Add(FinishTransferRepair);
            gridUnInstall.Children.Add(OpenIxdeRoELLTRepair);

            lblCheckForUpdates = new Label();
            FinishUpdates = new Button();
            FinishUpdates.Click += FinishTransfer_Click;
            OpenIxdeRoELLTUpdates = new Button();
            OpenIxdeRoELLTUpdates.Click += OpenIxdeRoELLT_Click;
            gridUnInstall.Children.Add(lblCheckForUpdates);
            gridUnInstall.Children.Add(FinishUpdates);
            gridUnInstall.Children.Add(OpenIxdeRoELLTUpdates);

            // updater
            parentUpdater = new Grid();
            border0111 = new Border();
            gridUpdate = new Grid();
            gridUpdating = new Grid();
            lblTitle = new Label();
            lblStatus = new Label();
            progressBar2 = new ProgressBar();
            lblLog = new Label();
            gridUpdating.Children.Add(lblTitle);
            gridUpdating.Children.Add(lblStatus);
            gridUpdating.Children.Add(progressBar2);
            gridUpdating.Children.Add(lblLog);
            gridcheckforupdate = new Grid();
            lbllabel1 = new Label();
            lbllblInfo = new Label();
            lbyesno = new Label();
            btn_update_yes = new Button();
            btn_update_yes.Click += btn_update_yes_Click;
            btn_update_no = new Button();
            btn_update_no.Click += btn_update_no_Click;
            gridcheckforupdate.Children.Add(lbllabel1);
            gridcheckforupdate.Children.Add(lbllblInfo);
            gridcheckforupdate.Children.Add(lbyesno);
            gridcheckforupdate.Children.Add(btn_update_yes);
            gridcheckforupdate.Children.Add(btn_update_no);
            gridUpdate.Children.Add(gridUpdating);
            gridUpdate.Children.Add(gridcheckforupdate);
            border0111.Child = gridUpdate;
            parentUpdater.Children.Add(border0111);
            gridMain.Children.Add(parentUpdater);

            // menu buttons
            btn_registered = new Button();
            btn_register = new Button();
            btn_register.Click += btn_register_Click;
            btn_transfer = new Button();
            btn_transfer.Click += btn_transfer_Click;
            btn_repair = new Button();
            btn_repair.Click += btn_repair_Click;
            btn_check_updates = new Button();
            btn_check_updates.Click += btn_check_updates_Click;
            btn_uninstall = new Button();
            btn_uninstall.Click += btn_uninstall_Click;
            gridMain.Children.Add(btn_registered);
            gridMain.Children.Add(btn_register);
            gridMain.Children.Add(btn_transfer);
            gridMain.Children.Add(btn_repair);
            gridMain.Children.Add(btn_check_updates);
            gridMain.Children.Add(btn_uninstall);

            // footer
            grid_Buttons = new Grid();
            lblcompiledate = new Label();
            lblVersion = new Label();
            lblhyperlink = new Label();
            hyperlink = new Hyperlink();
            hyperlink.Click += hyperlink_Click;
            lblhyperlink.Content = new TextBlock(hyperlink);
            grid_Buttons.Children.Add(lblcompiledate);
            grid_Buttons.Children.Add(lblVersion);
            grid_Buttons.Children.Add(lblhyperlink);
            gridMain.Children.Add(grid_Buttons);

            // header
            grid_Top = new Grid();
            btn_Exit = new Button();
            btn_Exit.Click += btn_Exit_Click;
            vvslogo = new Image();
            lbl_main = new Label();
            lbl_main1 = new Label();
            lbl_main2 = new Label();
            grid_Top.Children.Add(btn_Exit);
            grid_Top.Children.Add(vvslogo);
            grid_Top.Children.Add(lbl_main);
            grid_Top.Children.Add(lbl_main1);
            grid_Top.Children.Add(lbl_main2);
            gridMain.Children.Add(grid_Top);

            gridRegistera = new Grid();
            lbl_Header = new Label();
            gridRegistera.Children.Add(lbl_Header);
            gridMain.Children.Add(gridRegistera);

            // texts
            Title = Vars.vvscaption;
            Width = 760;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            lbl_main.Content = Vars.vvscaption;
            lbl_main1.Content = "Avinstallation, ominstallation, uppdatering och flytt av licens";
            lbl_main2.Content = "Välj vad ni vill göra.";
            btn_Exit.Content = "Avsluta";
            btn_register.Content = "Registrera";
            btn_registered.Content = "Registrerad";
            btn_transfer.Content = "Flytta";
            btn_repair.Content = "Reparera";
            btn_check_updates.Content = "Sök uppdateringar";
            btn_uninstall.Content = "Avinstallera";
            loginbutton.Content = "Logga in";
            lblgridUpdateFailed.Content = "Uppdatering av " + Vars.vvscaption;
            UpdatedSetupDownloadLink.Content = "Hämta uppdatering";
            btn_transfer_lic.Content = "Exportera " + Vars.vvscaption + " licens";
            FinishTransfer.Content = "Avsluta";
            btnSaveFinishTransfer.Content = "Skapa returfil för licens";
            btn_ExtendLic.Content = "Förläng licensperiod";
            lbl_extend.Text = "Förläng licensperioden via IxdeRo Licens server.";
            lblExtendLicense.Content = "Förläng licensperiod";
            LicenseExtendLabelClose.Content = "Stäng";
            lbl_uninstall.Content = "Avinstallera " + Vars.vvscaption;
            btn_startapp.Content = "Starta " + Vars.vvscaption;
            lbl_startapp.Content = "Startar CAD programmet med " + Vars.vvscaption + ".";
            radioUninstallthisComputer.Content = "Avinstallera på denna dator";
            radioUninstallOtherComputer.Content = "Avinstallera och flytta licensen till annan dator";
            lbl_Status2.Content = "Vill ni fortsätta?";
            btn_yes.Content = "Ja";
            btn_no.Content = "Nej";
            lblUninstall.Content = "Avinstallation pågår.";
            radiothisComputer.Content = "Flytt av program till annan CAD plattform inom datorn";
            radioOtherComputer.Content = "Flytt av licens till annan dator";
            radioOtherComputerNoInternet.Content = "Flytt av licens till annan dator utan internet";
            BtnMore.Content = "Mer information";
            lbl_repair.Content = "Ominstallation av " + Vars.vvscaption + ".";
            FinishTransferRepair.Content = "Avsluta";
            OpenIxdeRoELLTRepair.Content = "Starta " + Vars.vvscaption;
            lblCheckForUpdates.Content = "Sök efter uppdateringar av " + Vars.vvscaption + ".";
            FinishUpdates.Content = "Avsluta";
            OpenIxdeRoELLTUpdates.Content = "Starta " + Vars.vvscaption;
            lbyesno.Content = "Nej avslutar programmet.";
            btn_update_yes.Content = "Ja";
            btn_update_no.Content = "Nej";
            hyperlink.Inlines.Add("www.IxdeRo.example");
            lbl_Header.Content = "Registrera " + Vars.vvscaption;

            // rows: header, main buttons, working area, footer; in the working area gridUnInstall
            // has a row for each RowIndex (0 extension, 1 transfer, 2 repair, 3 updates, 4 uninstall)
            AddRows(gridMain, 4);
            Grid.SetRow(grid_Buttons, 3);
            foreach (UIElement area in new UIElement[] { parentgridLogin, parentgridUpdateFailed, parentgridTransferLic, alluninstallbuttons, parentUpdater, gridRegistera })
                Grid.SetRow(area, 2);
            Button[] mainButtons = { btn_registered, btn_register, btn_transfer, btn_repair, btn_check_updates, btn_uninstall };
            for (int i = 0; i < mainButtons.Length; i++)
            {
                Grid.SetRow(mainButtons[i], 1);
                mainButtons[i].Width = 130;
                mainButtons[i].HorizontalAlignment = HorizontalAlignment.Left;
                mainButtons[i].Margin = new Thickness(12 + 140 * Math.Max(i - 1, 0), 6, 0, 6);
            }
            UIElement[][] byRowIndex = {
                new UIElement[] { gridExtendLic, gridextendlicprogress, speedtestprogress },
                new UIElement[] { lbl_lictransfer, lblRadioButtons },
                new UIElement[] { lbl_repair, FinishTransferRepair, OpenIxdeRoELLTRepair },
                new UIElement[] { lblCheckForUpdates, FinishUpdates, OpenIxdeRoELLTUpdates },
                new UIElement[] { gridOpenIxdeRoApp, griduninstall, griduninstallprogress } };
            AddRows(gridUnInstall, byRowIndex.Length);
            for (int row = 0; row < byRowIndex.Length; row++)
                foreach (UIElement element in byRowIndex[row])
                    Grid.SetRow(element, row);
            gridUnInstall.ColumnDefinitions.Add(new ColumnDefinition());
            gridUnInstall.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            foreach (Button finish in new Button[] { OpenIxdeRoELLTRepair, FinishTransferRepair, OpenIxdeRoELLTUpdates, FinishUpdates })
            {
                Grid.SetColumn(finish, 1);
                finish.VerticalAlignment = VerticalAlignment.Top;
                finish.Margin = new Thickness(6, 4, 6, 4);
            }
            FinishTransferRepair.Margin = FinishUpdates.Margin = new Thickness(6, 32, 6, 4);
            AddRows(gridExtendLic, 3);
            gridExtendLic.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetRow(lbl_registered_serialno, 1);
            Grid.SetRow(lbl_register_, 2);
            Grid.SetRow(lbl_registered_, 2);
            Grid.SetColumn(gridExtendLic1, 1);
            Grid.SetRowSpan(gridExtendLic1, 3);
            gridOpenIxdeRoApp.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(griduninstallopencadapp, 1);
            // the children of these grids stand one under the other
            foreach (Grid stacked in new Grid[] { gridLogin, gridUpdateFailed, gridTransferLic, gridExtendLic1, griduninstallopencadapp, gridUpdating, gridcheckforupdate, grid_Top })
            {
                AddRows(stacked, stacked.Children.Count);
                for (int i = 0; i < stacked.Children.Count; i++)
                    Grid.SetRow(stacked.Children[i], i);
            }
            Grid.SetRowSpan(btn_Exit, grid_Top.Children.Count);
            btn_Exit.HorizontalAlignment = HorizontalAlignment.Right;
            btn_Exit.VerticalAlignment = VerticalAlignment.Top;
            lblhyperlink.HorizontalAlignment = HorizontalAlignment.Right;
            lblVersion.HorizontalAlignment = HorizontalAlignment.Center;
            StackPanelFinishTransfer.Orientation = Orientation.Horizontal;
            foreach (ProgressBar progress in new ProgressBar[] { progressBarExtendLic, progressBar1, progressBar2 })
                progress.Height = 18;
            // the updater opens over the uninstall panel, so it takes the window's own background
            border0111.Background = SystemColors.WindowBrush;

            // starting visibility: the panels that handlers show start hidden
            foreach (UIElement shownLater in new UIElement[] { parentgridLogin, parentgridUpdateFailed, parentgridTransferLic, btn_transfer_lic, StackPanelFinishTransfer,
                gridextendlicprogress, LicenseExtendLabel, lblUninstallRadioButtons, griduninstall, griduninstallprogress, lblRadioButtons,
                FinishTransferRepair, OpenIxdeRoELLTRepair, FinishUpdates, OpenIxdeRoELLTUpdates, parentUpdater, gridUpdating, gridcheckforupdate, gridRegistera })
                shownLater.Visibility = Visibility.Hidden;
            lbl_ExtendLicMessage2.Visibility = Visibility.Collapsed;
            speedtestprogress.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Adds rows sized to their content.
        /// </summary>
        private static void AddRows(Grid grid, int rows)
        {
            // A count of zero or less adds nothing. gridLogin, with four children, gets four Auto
            // rows, one per child.
            for (int i = 0; i < rows; i++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        }

        #endregion

        private void ShowExtendLicenseResult(object state) {
			// Collapsing the second line first keeps text from an earlier call from showing when
			// this call has only one message.
			lbl_ExtendLicMessage2.Visibility = System.Windows.Visibility.Collapsed;
            // Hides the progress panel and reveals the result panel that lies over it in the same
            // cell.
            stackPanelextenlic.Visibility = System.Windows.Visibility.Hidden;
            LicenseExtendLabel.Visibility = System.Windows.Visibility.Visible;
            // lblMessage takes precedence. When it is non-empty it is shown, with lblMessage2 as a
            // second line only if that is also non-empty, and lblprogressbool is not consulted.
            if (lblMessage != string.Empty) {
                lbl_ExtendLicMessage.Content = lblMessage;
                if (lblMessage2 != string.Empty) {
                    lbl_ExtendLicMessage2.Content = lblMessage2;
					lbl_ExtendLicMessage2.Visibility = System.Windows.Visibility.Visible;
				}
			}
            else if (lblprogressbool){
                // RegisteredDate is passed through brandui.GblVal.Dycrypt and parsed strictly as
                // day-month-year with the invariant culture. Text of any other shape makes
                // ParseExact throw FormatException.
                string x = brandui.GblVal.IxdeRoReg.RegisteredDate;
                DateTime endDate = DateTime.ParseExact(brandui.GblVal.Dycrypt(x), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                // The new end is the parsed day plus TotalDays, shown year first. For example, 30
                // days added to the 20th of a 31-day month gives the 19th of the next month.
                DateTime ModifiedDate = endDate.AddDays(Convert.ToDouble(brandui.GblVal.IxdeRoReg.TotalDays));
                string ModifiedDateString = ModifiedDate.ToString("yyyy-MM-dd");
                lbl_ExtendLicMessage.Content = "Licensens giltighetstid har uppdaterats.\nNytt Exp. Datum : "+ ModifiedDateString;
            }
            else if (!lblprogressbool) {
                // The generic failure text stays only when resultExtended is null. Otherwise
                // Reason replaces it, followed by the exception message when one exists, and a
                // null Reason empties the label even when an exception is present.
                lbl_ExtendLicMessage.Content = "License Extended failed.";
                if (resultExtended != null && resultExtended.Exception != null) {
                    lbl_ExtendLicMessage.Content = resultExtended.Reason  == null ? string.Empty :   resultExtended.Reason +" "+ resultExtended.Exception.Message;
                }
                else if (resultExtended != null && resultExtended.Exception == null) {
                    lbl_ExtendLicMessage.Content = resultExtended.Reason == null ? string.Empty : resultExtended.Reason;
                }
            }
            // Restores the arrow cursor after whichever branch ran.
            this.Cursor = System.Windows.Input.Cursors.Arrow;
		}

        #region "Async Calls"

        /// <summary>
        /// Signatures for background operations. Each receives a Dispatcher, the WPF object that
        /// runs work on the thread owning the controls, plus any ProgressBar or Label it reports
        /// to.
        /// </summary>
        private delegate bool AsyncUnInstall(System.Windows.Threading.Dispatcher dispatcher);
        private delegate string AsyncCleanup(ProgressBar uiprogress, Dispatcher dispatcher);
        private delegate bool AsyncCopyfile(ProgressBar progressbar, Label progresslbl, Dispatcher dispatcher);
        private delegate ExtendLicenseResult AsyncExtendLicenseOnline(string filename, ProgressBar progressbar, Label progresslbl, Dispatcher dispatcher);

        #endregion "Async Calls"


        #region "Another window result Function"

        #region Classes
        /// <summary>
        /// Outcome of an online license extension. ShowExtendLicenseResult reads Reason and
        /// Exception from it, not Result.
        /// </summary>
        public class ExtendLicenseResult
        {
            public bool Result { get; set; }
            public Exception Exception { get; set; }
            public String Reason { get; set; }
        }

        #endregion

        #region Async Result
        /*
		 * AsyncOperation for Extend License Online
		 */
        private void SetExtendLicProgress25()
		{
			// The extension run's progress steps are fixed at 25, 50 and 100 on
			// progressBarExtendLic.
			SetProgressBarValue(progressBarExtendLic, 25);
		}

        private void ShowSearchingForExtension()
		{
			UpdateProgress(lbl_ExtendLicProgress, "Sök efter giltig förlängning av hyrtid..");
		}

        private void ShowNoValidExtension()
		{
			UpdateProgress(lbl_ExtendLicProgress, "Er Licens saknar giltig förlängning. Kontakta er återförsäljare för att förlänga er licensperiod.");
		}

        private void ShowMissingExtension()
		{
			// Shows the same text as ShowNoValidExtension.
			UpdateProgress(lbl_ExtendLicProgress, "Er Licens saknar giltig förlängning. Kontakta er återförsäljare för att förlänga er licensperiod.");
		}

        private void SetExtendLicProgress50()
		{
			SetProgressBarValue(progressBarExtendLic, 50);
		}

        private void ShowSavingLicenseInfo()
		{
			UpdateProgress(lbl_ExtendLicProgress, "Sparar licensinformation…");
		}

        private void SetExtendLicProgress100()
		{
			SetProgressBarValue(progressBarExtendLic, 100);
		}

        private void ShowSavingLicenseInformation()
		{
			// Shows the same text as ShowSavingLicenseInfo.
			UpdateProgress(lbl_ExtendLicProgress, "Sparar licensinformation…");
		}

        private void ShowLicenseServerContactError(Exception ex)
        {
            // Appends the exception's message after the fixed text, so both appear on the one
            // label.
            UpdateProgress(lbl_ExtendLicProgress, "Kontaktar licensserver för att uppdatera licensens giltighetstid. " + ex.Message);
        }
        #endregion

        #endregion
    }
}
