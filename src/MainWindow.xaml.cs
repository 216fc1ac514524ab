/*
 * Shows machine settings in a localized WPF window and writes the user's changes back through the
 * static Operate helper. Construction loads strings from ReadXml into every tab. OperateInit then
 * reads each current setting into the radio buttons, the boot-order list and a set of private
 * baseline fields. Each change handler calls isApplyBtnEnable, which compares the controls with
 * those baselines to enable Apply and to decide whether a reboot prompt is needed. Apply and OK
 * call ApplyOKBtnClick to write the values back. Apply then re-reads everything so the baselines
 * match the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using SelsaTia.MyMessageBox;

namespace SelsaTia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Localized button captions. LanguageInit reads them by fixed index: 0 to 4 go to the OK,
        /// Cancel, Apply, Default and About buttons, and 5 is the window title.
        /// </summary>
        private List<string> buttonTxtList;
        /// <summary>
        /// Tooltips for the same five buttons, in the same index order as buttonTxtList.
        /// </summary>
        private List<string> buttonTipList;
        /// <summary>
        /// Tab headers by fixed index 0 to 10. LanguageInit later feeds each header text back to
        /// ReadXml as the key for that tab's strings.
        /// </summary>
        private List<string> itemHeaderList;
        /// <summary>
        /// Scratch list that LanguageInit reloads for each tab in turn. It holds only the most
        /// recently loaded tab's texts.
        /// </summary>
        private List<string> textContentList;
        /// <summary>
        /// Scratch list of the current tab's tooltips, reloaded for each tab alongside
        /// textContentList.
        /// </summary>
        private List<string> tipContentList;
        /// <summary>
        /// True when a user password was registered, as read from GetPwdFlag. The password handlers
        /// flip it only after their dialogs succeed, so it stays in step with the radio pair.
        /// </summary>
        private bool beforRegistSate;
        /// <summary>
        /// This flag and those below it hold the value each setting had when OperateInit last read
        /// it. isApplyBtnEnable and ApplyOKBtnClick compare them against the live IsChecked state
        /// to find what changed.
        /// </summary>
        private bool issysLCDBtn;
        private bool isfastBtn;
        private bool isenableBtn;
        private bool iskeyEnableBtn;
        private bool isspecialBtn;
        private bool isusbEnableBtn;
        private bool isusb30EnableBtn;
        private bool isbuiltEnableBtn;
        private bool iswakeEnableBtn;
        private bool isbeepEnableBtn;
        private bool isfunEnableBtn;
        private bool isbatteryBtn;

        /// <summary>
        /// Boot order as last read from Operate. It is the baseline for isListBoxEqual and the
        /// source that Default copies before reordering.
        /// </summary>
        private List<string> beforeBootOptList;
        /// <summary>
        /// Working copy of the boot order that Default consumes. It removes entries from this list,
        /// so beforeBootOptList itself is never altered.
        /// </summary>
        private List<string> bootOptCopy;
        /// <summary>
        /// Count of hidden "NULLdevice" entries in bootOptList. downBtn_Click subtracts it so a
        /// selection stops before those hidden slots when they sit at the end.
        /// </summary>
        private int nullDeviceNum;
        /// <summary>
        /// Owner text as last read. isApplyBtnEnable compares the text box against it.
        /// </summary>
        private string ownerString;
        /// <summary>
        /// Raw value from getSVPWErrorTimes. Bits 4 to 7 hold the failed-unregister count, and the
        /// low nibble is kept intact when the count is written back.
        /// </summary>
        public int UnRegisterPasswordErrTime_prev;
        /// <summary>
        /// Failed password-removal attempts, taken from bits 4 to 7 of the raw value.
        /// unRegistBtn_Click stops counting at 3 and refuses further attempts once it exceeds 2.
        /// </summary>
        public int UnRegisterPasswordErrTime;

        /// <summary>
        /// Set by isApplyBtnEnable when any changed setting other than the owner text, panel
        /// power-on or boot order differs. OK and Apply read it to decide whether to offer a
        /// reboot.
        /// </summary>
        private bool NeedReboot;
        /// <summary>
        /// Default constructor. It loads the language XML, fills the string lists, calls
        /// Operate.CreateFileR, then localizes the controls and reads the current settings.
        /// LanguageInit must run after the lists are filled, because it indexes into them.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            ReadXml.LanguageXml.LoadXml();
            buttonTxtList = ReadXml.LanguageXml.GetButtonContents(true);
            buttonTipList = ReadXml.LanguageXml.GetButtonContents(false);
            itemHeaderList = ReadXml.LanguageXml.GetItemHeaders();
            Operate.CreateFileR();
            LanguageInit();
            OperateInit();

        }
        /// <summary>
        /// Opens the window centered on the primary screen. When isPassword is false, most settings
        /// tabs are hidden and the password tab is forced to the front.
        /// </summary>
        public MainWindow(bool isPassword)
        {
            InitializeComponent();

            // Centers using the WinForms primary-screen bounds. For example, a 1920-pixel-wide
            // screen and a 600-pixel window give Left = (1920 - 600) / 2 = 660.
            this.Left = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - this.Width) / 2;
            this.Top = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - this.Height) / 2;
            ReadXml.LanguageXml.LoadXml();
            buttonTxtList = ReadXml.LanguageXml.GetButtonContents(true);

            buttonTipList = ReadXml.LanguageXml.GetButtonContents(false);
            itemHeaderList = ReadXml.LanguageXml.GetItemHeaders();
            NeedReboot = false;
            Operate.CreateFileR();
            LanguageInit();
            OperateInit();

            // Without password access, only the general, password, CPU and LED tabs stay visible,
            // and the Default button is hidden as well.
            if (!isPassword)
            {
                this.displayTab.Visibility = Visibility.Hidden;
                this.bootTab.Visibility = Visibility.Hidden;
                this.keyboardTab.Visibility = Visibility.Hidden;
                this.usbTab.Visibility = Visibility.Hidden;
                this.lanTab.Visibility = Visibility.Hidden;
                this.buttonTab.Visibility = Visibility.Hidden;
                this.sataTab.Visibility = Visibility.Hidden;
                this.defaultBtn.Visibility = Visibility.Hidden;
            }
            // Startup.TabIndex picks the first tab shown: 0 is general, 1 is password, 2 is boot,
            // and any other value falls back to general.
            if (Startup.TabIndex == 0)//general tab
            {
                this.tabctrl1.SelectedItem = this.generalTab;
            }
            else if (Startup.TabIndex == 1)//password tab
            {
                this.tabctrl1.SelectedItem = this.passwordTab;
            }
            else if (Startup.TabIndex == 2)//boot tab
            {
                this.tabctrl1.SelectedItem = this.bootTab;
            }
            else
            {
                this.tabctrl1.SelectedItem = this.generalTab;
            }

            // Runs after the TabIndex choice, so in the restricted mode it overrides that choice.
            // Otherwise a hidden tab such as boot could end up selected.
            if (!isPassword)
            {
                this.tabctrl1.SelectedItem = this.passwordTab;
            }
        }




        /// <summary>
        /// Assigns every caption, header and tooltip from the loaded lists by fixed position. Each
        /// list must hold at least as many entries as the highest index used, or an index exception
        /// is thrown.
        /// </summary>
        private void LanguageInit()
        {
            this.okBtn.Content = buttonTxtList[0];
            this.cancelBtn.Content = buttonTxtList[1];
            this.appBtn.Content = buttonTxtList[2];
            this.defaultBtn.Content = buttonTxtList[3];
            this.aboutBtn.Content = buttonTxtList[4];
            this.Title = buttonTxtList[5];

            this.okBtn.ToolTip = buttonTipList[0];
            this.cancelBtn.ToolTip = buttonTipList[1];
            this.appBtn.ToolTip = buttonTipList[2];
            this.defaultBtn.ToolTip = buttonTipList[3];
            this.aboutBtn.ToolTip = buttonTipList[4];

            this.generalTab.Header = itemHeaderList[0];
            this.passwordTabHeader.Text = itemHeaderList[1];
            this.displayTab.Header = itemHeaderList[2];
            this.cpuTab.Header = itemHeaderList[3];
            this.bootTabHeader.Text = itemHeaderList[4];
            this.keyboardTab.Header = itemHeaderList[5];
            this.usbTab.Header = itemHeaderList[6];
            this.lanTab.Header = itemHeaderList[7];
            this.ledTab.Header = itemHeaderList[8];
            this.buttonTabHeader.Text = itemHeaderList[9];
            this.sataTab.Header = itemHeaderList[10];
            //general tab
            this.textContentList = ReadXml.LanguageXml.GetTextContents(this.generalTab.Header.ToString(), true);
            this.generalTitle.Text = this.textContentList[0];
            this.setupGroup.Header = this.textContentList[1];
            biosText.Text = this.textContentList[2];
            ecText.Text = this.textContentList[3];
            // Both labels get the same width, derived from the BIOS caption length at 8 units per
            // character. For example, a 12-character caption gives a width of 96 for both.
            this.ecText.Width = this.biosText.Text.Length * 8;
            this.biosText.Width = this.biosText.Text.Length * 8;

            //password tab
            this.textContentList = ReadXml.LanguageXml.GetTextContents(this.passwordTabHeader.Text, true);
            this.tipContentList = ReadXml.LanguageXml.GetTextContents(this.passwordTabHeader.Text, false);
            this.passwordTitle.Text = this.textContentList[0];
            this.userGroup.Header = this.textContentList[1];
            this.unRegistBtn.Content = this.textContentList[2];
            this.registBtn.Content = this.textContentList[3];
            this.ownerGroup.Header = this.textContentList[4];

            this.unRegistBtn.ToolTip = this.tipContentList[0];
            this.registBtn.ToolTip = this.tipContentList[1];
            this.ownerTxtBox.ToolTip = this.tipContentList[2];

            //display tab
            this.textContentList = ReadXml.LanguageXml.GetTextContents(this.displayTab.Header.ToString(), true);
            this.tipContentList = ReadXml.LanguageXml.GetTextContents(this.displayTab.Header.ToString(), false);
            this.displayTitle.Text = this.textContentList[0];
            this.powerGroup.Header = this.textContentList[1];
            this.autoBtn.Content = this.textContentList[2];
            this.sysLCDBtn.Content = this.textContentList[3];

            this.autoBtn.ToolTip = this.tipContentList[0];
            this.sysLCDBtn.ToolTip = this.tipContentList[1];

            //bootOption tab
            this.textContentList = ReadXml.LanguageXml.GetTextContents(this.bootTabHeader.Text, true);
            this.tipContentList = ReadXml.LanguageXml.GetTextContents(this.bootTabHeader.Text, false);
            this.bootTitle.Text = this.textContentList[0];
            this.bootOptGroup.Header = this.textContentList[1];
            this.highTxt.Text = this.textContentList[2];
            this.lowTxt.Text = this.textContentList[3];
            this.bootGroup.Header = this.textContentList[4];
            this.speedTxt.Text = this.textContentList[5];
            this.fastBtn.Content = this.textContentList[6];
            this.normalBtn.Content = this.textContentList[7];
            this.panelOpenGroupHeader.Text = this.textContentList[8];
            this.enableBtn.Content = this.textContentList[9];
            this.disableBtn.Content = this.textContentList[10];

            this.bootOptList.ToolTip = this.tipContentList[0];
            this.fastBtn.ToolTip = this.tipContentList[1];
            this.normalBtn.ToolTip = this.tipContentList[2];
            this.enableBtn.ToolTip = this.tipContentList[3];
            this.disableBtn.ToolTip = this.tipContentList[4];

            //keyboard tab
            this.textContentList = ReadXml.LanguageXml.GetTextContents(this.keyboardTab.Header.ToString(), true);
            this.tipContentList = ReadXml.LanguageXml.GetTextContents(this.keyboardTab.Header.ToString(), false);
            this.keyboardTitle.Text = this.textContentList[0];
            this.functionKeyGroupHeader.Text = this.textContentList[1];
            this.specialBtn.Content = this.textContentList[2];
            this.standBtn.Content = this.textContentList[3];
            this.wakeUpGroup.Header = this.textContentList[4];
            this.keyEnableBtn.Content = this.textContentList[5];
            this.keyDisableBtn.Content = this.textContentList[6];

            this.keyEnableBtn.ToolTip = this.tipContentList[0];
            this.keyDisableBtn.ToolTip = this.tipContentList[1];
            this.specialBtn.ToolTip = this.tipContentList[2];
            this.standBtn.ToolTip = this.tipContentList[3];

            //usb tab
            this.textContentList = ReadXml.LanguageXml.GetTextContents(this.usbTab.Header.ToString(), true);
            this.tipContentList = ReadXml.LanguageXml.GetTextContents(this.usbTab.Header.ToString(), false);
            this.usbTitle.Text = this.textContentList[0];
            this.legacyGroup.Header = this.textContentList[1];
            this.usbEnableBtn.Content = this.textContentList[2];
            this.usbDisableBtn.Content = this.textContentList[3];
            // Both USB groups share the enable/disable captions at indices 2 and 3. The USB 3.0
            // pair uses its own tooltips at indices 2 and 3 of the tip list.
            this.usbEnableBtn.ToolTip = this.tipContentList[0];
            this.usbDisableBtn.ToolTip = this.tipContentList[1];
            this.usb3_Group.Header = this.textContentList[4];
            this.usb3EnableBtn.Content = this.textContentList[2];
            this.usb3DisableBtn.Content = this.textContentList[3];
            this.usb3EnableBtn.ToolTip = this.tipContentList[2];
            this.usb3DisableBtn.ToolTip = this.tipContentList[3];

            //lan tab
            this.textContentList = ReadXml.LanguageXml.GetTextContents(this.lanTab.Header.ToString(), true);
            this.tipContentList = ReadXml.LanguageXml.GetTextContents(this.lanTab.Header.ToString(), false);
            this.lanTitle.Text = this.textContentList[0];

            this.lanWakeGroup.Header = this.textContentList[1];
            this.lanBuiltGroup.Header = this.textContentList[2];
            this.WirelessGroup.Header = this.textContentList[3];
            // Wake-on-LAN and built-in LAN share the enable/disable captions at indices 4 and 5,
            // but each pair has its own tooltips.
            this.wakeEnableBtn.Content = this.textContentList[4];
            this.wakeDisableBtn.Content = this.textContentList[5];
            this.builtEnableBtn.Content = this.textContentList[4];
            this.builtDisableBtn.Content = this.textContentList[5];
            this.wireONBtn.Content = this.textContentList[6];
            this.wireOFFBtn.Content = this.textContentList[7];

            this.wakeEnableBtn.ToolTip = this.tipContentList[0];
            this.wakeDisableBtn.ToolTip = this.tipContentList[1];
            this.builtEnableBtn.ToolTip = this.tipContentList[2];
            this.builtDisableBtn.ToolTip = this.tipContentList[3];
            this.wireONBtn.ToolTip = this.tipContentList[4];
            this.wireOFFBtn.ToolTip = this.tipContentList[5];

            //button tab
            this.textContentList = ReadXml.LanguageXml.GetTextContents(this.buttonTabHeader.Text, true);
            this.tipContentList = ReadXml.LanguageXml.GetTextContents(this.buttonTabHeader.Text, false);
            this.buttonTitle.Text = this.textContentList[0];
            this.funGroup.Header = this.textContentList[1];
            this.funBeepGroupHeader.Text = this.textContentList[2];
            this.funEnableBtn.Content = this.textContentList[3];
            this.funDisableBtn.Content = this.textContentList[4];
            // The function and beep pairs share captions at indices 3 and 4.
            this.beepEnableBtn.Content = this.textContentList[3];
            this.beepDisableBtn.Content = this.textContentList[4];

            this.funEnableBtn.ToolTip = this.tipContentList[0];
            this.funDisableBtn.ToolTip = this.tipContentList[1];
            this.beepEnableBtn.ToolTip = this.tipContentList[2];
            this.beepDisableBtn.ToolTip = this.tipContentList[3];

            //SATA
            this.textContentList = ReadXml.LanguageXml.GetTextContents(this.sataTab.Header.ToString(), true);
            this.tipContentList = ReadXml.LanguageXml.GetTextContents(this.sataTab.Header.ToString(), false);
            this.sataTitle.Text = this.textContentList[0];
            this.eSataGroup.Header = this.textContentList[1];
            this.eSataEnableBtn.Content = this.textContentList[2];
            this.eSataDisableBtn.Content = this.textContentList[3];
            this.interfaceGroup.Header = this.textContentList[4];
            this.perforBtn.Content = this.textContentList[5];
            this.batteryBtn.Content = this.textContentList[6];

            this.eSataEnableBtn.ToolTip = this.tipContentList[0];
            this.eSataDisableBtn.ToolTip = this.tipContentList[1];
            this.perforBtn.ToolTip = this.tipContentList[2];
            this.batteryBtn.ToolTip = this.tipContentList[3];
        }


        /// <summary>
        /// Reads every setting through Operate and sets both the controls and the baseline fields.
        /// Each Get call returns false on failure, and then that control and its baseline are left
        /// as they were. Apply calls this again after writing, so it must fully reset the boot list
        /// and the baselines.
        /// </summary>
        private void OperateInit()
        {
            // rtn and rtn2 are reused as out-values for every Get call. Each branch reads them
            // only after its own call succeeds.
            int rtn = 0, rtn2 = 0;
            string data = "";
            //original boot sequence
            List<string> original = new List<string>();
            // Recreated empty here. Default refills it from beforeBootOptList before it uses it.
            this.bootOptCopy = new List<string>();

            //get ec
            if (Operate.GetEcVersion(ref data))
            {
                this.ecVersion.Text = data;
            }

            List<string> biosInfo = Operate.GetBiosVersion();

            if (biosInfo != null)
            {
                // Shows entries 1 and 2 of the BIOS info, joined by a comma. A non-null list must
                // therefore have at least three entries.
                biosVersion.Text = biosInfo[1] + ", " + biosInfo[2];
            }

            //get user
            if (Operate.GetPwdFlag(ref rtn, ref rtn2))
            {
                // rtn == 0 means no user password is registered, so the "unregistered" radio is
                // checked and the baseline is set to false.
                if (rtn == 0)
                {
                    this.unRegistBtn.IsChecked = true;
                    this.registBtn.IsChecked = false;
                    this.beforRegistSate = false;
                }
                else
                {
                    this.registBtn.IsChecked = true;
                    this.unRegistBtn.IsChecked = false;
                    this.beforRegistSate = true;
                }
            }

            //getOwner
            if (Operate.GetOwnerString(ref data))
            {
                this.ownerTxtBox.Text = data;
                this.ownerString = data;
            }

            //get Display
            if (Operate.GetDisplay(ref rtn))
            {
                // Display value 1 selects the auto option. Any other value selects the system-LCD
                // option and sets its baseline to true.
                if (rtn == 1)
                {
                    this.autoBtn.IsChecked = true;
                    this.sysLCDBtn.IsChecked = false;
                    this.issysLCDBtn = false;
                }
                else
                {
                    this.issysLCDBtn = true;
                    this.autoBtn.IsChecked = false;
                    this.sysLCDBtn.IsChecked = true;
                }
            }

            //get BootSequence
            this.bootOptList.Items.Clear();
            this.nullDeviceNum = 0;
            if (Operate.GetBootSequence(original))
            {
                for (int i = 0; i < original.Count; i++)
                {
                    ListBoxItem tempItem = new ListBoxItem();
                    tempItem.Content = original[i];
                    // Placeholder entries stay in the list, so the full sequence is written back
                    // in order, but they are hidden and counted in nullDeviceNum.
                    if (original[i] == "NULLdevice")
                    {
                        tempItem.Visibility = System.Windows.Visibility.Hidden;
                        this.nullDeviceNum = this.nullDeviceNum + 1;
                    }
                    // Selects the first entry so the up/down buttons have a target straight away.
                    if (i == 0)
                    {
                        tempItem.IsSelected = true;
                    }
                    this.bootOptList.Items.Add(tempItem);
                }
            }
            // Assigned whether or not GetBootSequence succeeded. This list becomes the baseline
            // that isListBoxEqual compares against by index.
            this.beforeBootOptList = original;

            //get fastBoot
            if (Operate.GetFastBoot(ref rtn))
            {
                if (rtn == 0)
                {
                    this.normalBtn.IsChecked = true;
                    this.fastBtn.IsChecked = false;
                    this.isfastBtn = false;
                }
                else
                {
                    this.isfastBtn = true;
                    this.normalBtn.IsChecked = false;
                    this.fastBtn.IsChecked = true;
                }
            }

            //get panelOpen
            if (Operate.GetPanelPowerOn(ref rtn))
            {
                if (rtn == 0)
                {
                    this.disableBtn.IsChecked = true;
                    this.enableBtn.IsChecked = false;
                    this.isenableBtn = false;
                }
                else
                {
                    this.isenableBtn = true;
                    this.disableBtn.IsChecked = false;
                    this.enableBtn.IsChecked = true;
                }
            }

            //get keyboard (0 : Disable || 1: Enable)
            if (Operate.GetKeyboard(ref rtn))
            {
                // Keyboard value 0 is disabled and anything else is enabled, matching the 0/1 that
                // ApplyOKBtnClick writes back.
                if (rtn == 0)
                {
                    this.keyDisableBtn.IsChecked = true;
                    this.keyEnableBtn.IsChecked = false;
                    this.iskeyEnableBtn = false;
                }
                else
                {
                    this.iskeyEnableBtn = true;
                    this.keyDisableBtn.IsChecked = false;
                    this.keyEnableBtn.IsChecked = true;
                }
            }

            //get funtion key()
            if (Operate.GetFnKeyMode(ref rtn))
            {
                // Function-key mode 0 checks the standard option, and any other value checks the
                // special option.
                if (rtn == 0)
                {
                    this.specialBtn.IsChecked = false;
                    this.standBtn.IsChecked = true;
                    this.isspecialBtn = false;
                }
                else
                {
                    this.specialBtn.IsChecked = true;
                    this.standBtn.IsChecked = false;
                    this.isspecialBtn = true;
                }
            }

            //get usb
            if (Operate.GetUsb(ref rtn))
            {
                if (rtn == 0)
                {
                    this.usbDisableBtn.IsChecked = true;
                    this.usbEnableBtn.IsChecked = false;
                    this.isusbEnableBtn = false;
                }
                else
                {
                    this.isusbEnableBtn = true;
                    this.usbDisableBtn.IsChecked = false;
                    this.usbEnableBtn.IsChecked = true;
                }
            }
            Operate.GetUsb30(ref rtn);
            //get usb30
            if (Operate.GetUsb30(ref rtn))
            {
                if (rtn == 0)
                {
                    this.isusb30EnableBtn = false;
                    this.usb3DisableBtn.IsChecked = true;
                    this.usb3EnableBtn.IsChecked = false;
                }
                else
                {
                    this.isusb30EnableBtn = true;
                    this.usb3DisableBtn.IsChecked = false;
                    this.usb3EnableBtn.IsChecked = true;
                }
            }

            //get LAN cntr
            if (Operate.GetLan(ref rtn, ref rtn2))
            {
                // First value 1 means built-in LAN is disabled, which also greys out the
                // wake-on-LAN pair. The second value gives the wake setting, 0 being disabled.
                if (rtn == 1)
                {
                    this.builtDisableBtn.IsChecked = true;
                    this.builtEnableBtn.IsChecked = false;
                    this.wakeDisableBtn.IsEnabled = false;
                    this.wakeEnableBtn.IsEnabled = false;
                    this.isbuiltEnableBtn = false;
                }
                else
                {
                    this.isbuiltEnableBtn = true;
                    this.builtDisableBtn.IsChecked = false;
                    this.builtEnableBtn.IsChecked = true;
                    this.wakeDisableBtn.IsEnabled = true;
                    this.wakeEnableBtn.IsEnabled = true;
                }

                if (rtn2 == 0)
                {
                    this.wakeDisableBtn.IsChecked = true;
                    this.wakeEnableBtn.IsChecked = false;
                    this.iswakeEnableBtn = false;
                }
                else
                {
                    this.iswakeEnableBtn = true;
                    this.wakeDisableBtn.IsChecked = false;
                    this.wakeEnableBtn.IsChecked = true;
                }

            }

            //get Button cntr
            if (Operate.GetButton(ref rtn, ref rtn2))
            {
                // First value 1 means beep is disabled. Second value 0 means the function setting
                // is disabled, which also greys out the beep pair, mirroring the LAN logic.
                if (rtn == 1)
                {
                    this.beepDisableBtn.IsChecked = true;
                    this.beepEnableBtn.IsChecked = false;
                    this.isbeepEnableBtn = false;
                }
                else
                {
                    this.isbeepEnableBtn = true;
                    this.beepDisableBtn.IsChecked = false;
                    this.beepEnableBtn.IsChecked = true;
                }

                if (rtn2 == 0)
                {
                    this.funDisableBtn.IsChecked = true;
                    this.funEnableBtn.IsChecked = false;
                    this.beepDisableBtn.IsEnabled = false;
                    this.beepEnableBtn.IsEnabled = false;
                    this.isfunEnableBtn = false;
                }
                else
                {
                    this.isfunEnableBtn = true;
                    this.funDisableBtn.IsChecked = false;
                    this.funEnableBtn.IsChecked = true;
                    this.beepEnableBtn.IsEnabled = true;
                    this.beepDisableBtn.IsEnabled = true;
                }
            }

            //get SATA
            if (Operate.GetSata(ref rtn))
            {
                // SATA value 0 selects the performance option, and any other value selects the
                // battery option.
                if (rtn == 0)
                {
                    this.perforBtn.IsChecked = true;
                    this.batteryBtn.IsChecked = false;
                    this.isbatteryBtn = false;
                }
                else
                {
                    this.isbatteryBtn = true;
                    this.perforBtn.IsChecked = false;
                    this.batteryBtn.IsChecked = true;
                }
            }

            Operate.getSVPWErrorTimes(ref UnRegisterPasswordErrTime_prev);
            // Takes the upper nibble as the failure count. For example, a raw value of 0x25 gives
            // (0x25 >> 4) & 0x0f = 2.
            UnRegisterPasswordErrTime = (UnRegisterPasswordErrTime_prev >> 4) & 0x0f;
        }

        /// <summary>
        /// Resets the controls to defaults. The saved boot order is copied first, because Default
        /// removes entries from bootOptCopy while it reorders.
        /// </summary>
        private void defaultBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.bootOptCopy = new List<string>();
            for (int i = 0; i < this.beforeBootOptList.Count; i++)
            {
                this.bootOptCopy.Add(this.beforeBootOptList[i]);
            }
            this.Default();
        }

        private void aboutBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Passes this window's position and size to the dialog, presumably so it can place
            // itself relative to the main window, and shows it modally.
            MessageBoxWindow about = new MessageBoxWindow(this.Left, this.Top, this.Width, this.Height);
            about.Owner = this;
            about.ShowDialog();
        }

        /// <summary>
        /// Checks the default option in each radio pair and moves HDD0, then USB, to the front of
        /// the boot order. The remaining entries keep their relative order, and hidden placeholders
        /// are recounted. Nothing is written until Apply or OK.
        /// </summary>
        private void Default()
        {
            this.autoBtn.IsChecked = true;
            this.normalBtn.IsChecked = true;
            this.disableBtn.IsChecked = true;
            this.keyDisableBtn.IsChecked = true;
            this.usbEnableBtn.IsChecked = true;
            this.builtEnableBtn.IsChecked = true;
            this.wakeDisableBtn.IsChecked = true;
            this.funEnableBtn.IsChecked = true;
            this.beepEnableBtn.IsChecked = true;
            this.perforBtn.IsChecked = true;
            this.specialBtn.IsChecked = true;
            this.usb3EnableBtn.IsChecked = true;

            List<string> defaultOrder = new List<string>();
            // For example, the copy ["USB", "CD", "HDD0", "NULLdevice"] becomes ["HDD0", "USB",
            // "CD", "NULLdevice"]. Only the first occurrence of each name is moved.
            if (this.bootOptCopy.Contains("HDD0"))
            {
                defaultOrder.Add("HDD0");
                this.bootOptCopy.RemoveAt(this.bootOptCopy.IndexOf("HDD0"));
            }
            if (this.bootOptCopy.Contains("USB"))
            {
                defaultOrder.Add("USB");
                this.bootOptCopy.RemoveAt(this.bootOptCopy.IndexOf("USB"));
            }

            foreach (string ss in this.bootOptCopy)
            {
                defaultOrder.Add(ss);
            }

            // Rebuilds the items the same way OperateInit does, so the placeholder hiding, the
            // nullDeviceNum count and the first-item selection all stay consistent.
            this.bootOptList.Items.Clear();
            this.nullDeviceNum = 0;
            {
                for (int i = 0; i < defaultOrder.Count; i++)
                {
                    ListBoxItem tempItem = new ListBoxItem();
                    tempItem.Content = defaultOrder[i];
                    if (defaultOrder[i] == "NULLdevice")
                    {
                        tempItem.Visibility = System.Windows.Visibility.Hidden;
                        this.nullDeviceNum = this.nullDeviceNum + 1;
                    }
                    if (i == 0)
                    {
                        tempItem.IsSelected = true;
                    }
                    this.bootOptList.Items.Add(tempItem);
                }

                // Re-evaluates Apply against the baselines, because the defaults may or may not
                // differ from the values last read.
                this.isApplyBtnEnable();
            }
            
        }
        

        /// <summary>
        /// Runs only when a password is currently registered. It blocks removal after more than two
        /// recorded failures. Otherwise it shows the password dialog, records a failure, and
        /// reverts the radios unless the dialog succeeded.
        /// </summary>
        private void unRegistBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.beforRegistSate == true)
            {
                // Once the count reaches 3, the warning is shown and the radios are put back to
                // "registered" without opening the dialog.
                if (UnRegisterPasswordErrTime >2)
                {
                    this.unRegistBtn.IsChecked = false;
                    this.registBtn.IsChecked = true;
                    this.beforRegistSate = true;
                    MessageBox.Show(ReadXml.LanguageXml.GetSingleString(3),
                        ReadXml.LanguageXml.GetSingleString(2), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                MessageBoxWindow unRegistPassword = new MessageBoxWindow(true, true, "", true, this.Left, this.Top, this.Width, this.Height);
                unRegistPassword.Owner = this;
                unRegistPassword.ShowDialog();
                // The count is capped at 3. It is stored by re-reading the raw value, keeping its
                // low nibble and placing the count in bits 4 to 7. For example, raw 0x25 with a
                // new count of 3 becomes 0x05 | 0x30 = 0x35.
                if (unRegistPassword.unRegisterPasswordError && UnRegisterPasswordErrTime < 3)
                {
                    UnRegisterPasswordErrTime++;
                    Operate.getSVPWErrorTimes(ref UnRegisterPasswordErrTime_prev);
                    UnRegisterPasswordErrTime_prev &= 0x0f;
                    UnRegisterPasswordErrTime_prev |= UnRegisterPasswordErrTime << 4;
                    Operate.setSVPWErrorTimes(UnRegisterPasswordErrTime_prev);
                }
                // A false result puts the radios back to "registered". Any other result treats the
                // password as removed for this window's state.
                if (unRegistPassword.DialogResult == false)
                {
                    this.unRegistBtn.IsChecked = false;
                    this.registBtn.IsChecked = true;
                    this.beforRegistSate = true;
                }
                else
                {
                    this.beforRegistSate = false;
                }
            }
        }

        /// <summary>
        /// Runs only when no password is registered. Two dialogs must both succeed: the first
        /// collects the password, and the second is given that password to confirm it. Only then is
        /// it written with WriteUserPwd.
        /// </summary>
        private void registBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.beforRegistSate == false)
            {

                MessageBoxWindow openPassword = new MessageBoxWindow(true, false, "", true, this.Left, this.Top, this.Width, this.Height);
                openPassword.Owner = this;
                openPassword.ShowDialog();

                // Cancelling the first dialog restores the "unregistered" radio state, so the UI
                // matches beforRegistSate.
                if (openPassword.DialogResult == false)
                {
                    this.unRegistBtn.IsChecked = true;
                    this.registBtn.IsChecked = false;
                    this.beforRegistSate = false;
                }
                else
                {
                    // The password typed in the first dialog is passed in so the confirmation
                    // dialog can check a second entry against it.
                    MessageBoxWindow confirmRegist = new MessageBoxWindow(false, false, openPassword.passwordBox.Password, true, this.Left, this.Top, this.Width, this.Height);
                    confirmRegist.Owner = this;
                    confirmRegist.ShowDialog();
                    if (confirmRegist.DialogResult == false)
                    {
                        this.unRegistBtn.IsChecked = true;
                        this.registBtn.IsChecked = false;
                        this.beforRegistSate = false;
                    }
                    else
                    {
                        this.beforRegistSate = true;
                        Operate.WriteUserPwd(openPassword.passwordBox.Password);
                    }
                }
            }
        }

        private void ownerTxtBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            this.isApplyBtnEnable();
        }

        /// <summary>
        /// Moves the selected boot entry one place up and keeps it selected. Nothing moves at index
        /// 0 or when nothing is selected.
        /// </summary>
        private void upBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.bootOptList != null)
            {
                if (this.bootOptList.Items.Count != 0 && this.bootOptList.SelectedIndex != -1)
                {
                    int nowIndex = this.bootOptList.SelectedIndex;
                    ListBoxItem tempItem = (ListBoxItem)this.bootOptList.Items[nowIndex];
                    if (nowIndex != 0)
                    {
                        // Removes the item and re-inserts the same ListBoxItem instance one slot
                        // higher, because an element can belong to only one collection at a time.
                        this.bootOptList.Items.RemoveAt(nowIndex);
                        this.bootOptList.Items.Insert(nowIndex - 1, tempItem);
                        this.bootOptList.SelectedIndex = nowIndex - 1;
                    }

                    this.isApplyBtnEnable();
                }
            }
        }

        private void downBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.bootOptList != null)
            {
                if (this.bootOptList.Items.Count != 0 && this.bootOptList.SelectedIndex != -1)
                {
                    int nowIndex = this.bootOptList.SelectedIndex;
                    ListBoxItem tempItem = (ListBoxItem)this.bootOptList.Items[nowIndex];
                    // The lowest movable position is Count - 1 - nullDeviceNum. For example, with
                    // 5 items and 2 hidden placeholders, a selection at index 2 stays where it is,
                    // so it is not pushed into the hidden tail.
                    if (this.bootOptList.SelectedIndex != this.bootOptList.Items.Count - 1 - this.nullDeviceNum)
                    {
                        this.bootOptList.Items.RemoveAt(nowIndex);
                        this.bootOptList.Items.Insert(nowIndex + 1, tempItem);
                        this.bootOptList.SelectedIndex = nowIndex + 1;
                    }

                    this.isApplyBtnEnable();
                }
            }
        }

        /// <summary>
        /// Enabling built-in LAN re-enables the wake-on-LAN choices, which OperateInit and the
        /// disable handler grey out.
        /// </summary>
        private void builtEnableBtn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.wakeDisableBtn.IsEnabled = true;
            this.wakeEnableBtn.IsEnabled = true;
            this.isApplyBtnEnable();
        }

        private void builtDisableBtn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.wakeDisableBtn.IsEnabled = false;
            this.wakeEnableBtn.IsEnabled = false;
            this.isApplyBtnEnable();
        }

        /// <summary>
        /// The function setting gates the beep pair in the same way built-in LAN gates wake-on-LAN.
        /// </summary>
        private void funEnableBtn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.beepEnableBtn.IsEnabled = true;
            this.beepDisableBtn.IsEnabled = true;
            this.isApplyBtnEnable();
        }

        private void funDisableBtn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.beepDisableBtn.IsEnabled = false;
            this.beepEnableBtn.IsEnabled = false;
            this.isApplyBtnEnable();
        }

        /// <summary>
        /// Shared Checked handler for the radio buttons that have no side effects beyond
        /// re-checking Apply.
        /// </summary>
        private void ChangeBtnSate_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isApplyBtnEnable();
        }

        /// <summary>
        /// Counts the settings whose control differs from its baseline. Apply is enabled only if at
        /// least one differs. Every change except the owner text, panel power-on and boot order
        /// also sets NeedReboot. IsChecked is a nullable bool, so each comparison is lifted, and a
        /// null state counts as a difference.
        /// </summary>
        private void isApplyBtnEnable()
        {
            int flag = 0;
            NeedReboot = false;
            // For example, if only the owner text changed, flag ends at 1 and NeedReboot stays
            // false. Apply is enabled, and OK or Apply will not prompt for a reboot.
            if (this.ownerString != this.ownerTxtBox.Text)
            {
                flag++;
            }

            if (this.issysLCDBtn != (this.sysLCDBtn.IsChecked))
            {
                NeedReboot = true;
                flag++;
            }

            if (this.isfastBtn != (this.fastBtn.IsChecked))
            {
                NeedReboot = true;
                flag++;
            }

            if (this.isenableBtn != (this.enableBtn.IsChecked))
            {
                flag++;
            }

            if (this.iskeyEnableBtn != (this.keyEnableBtn.IsChecked))
            {
                NeedReboot = true;
                flag++;
            }

            if (this.isspecialBtn != (this.specialBtn.IsChecked))
            {
                NeedReboot = true;
                flag++;
            }

            if (this.isusbEnableBtn != (this.usbEnableBtn.IsChecked))
            {
                NeedReboot = true;
                flag++;
            }
            if (this.isusb30EnableBtn != (this.usb3EnableBtn.IsChecked))
            {
                NeedReboot = true;
                flag++;
            }

            if (this.isbuiltEnableBtn != (this.builtEnableBtn.IsChecked))
            {
                NeedReboot = true;
                flag++;
            }

            if (this.iswakeEnableBtn != (this.wakeEnableBtn.IsChecked))
            {
                NeedReboot = true;
                flag++;
            }

            if (this.isbeepEnableBtn != (this.beepEnableBtn.IsChecked))
            {
                NeedReboot = true;
                flag++;
            }

            if (this.isfunEnableBtn != (this.funEnableBtn.IsChecked))
            {
                NeedReboot = true;
                flag++;
            }

            if (this.isbatteryBtn != (this.batteryBtn.IsChecked))
            {
                NeedReboot = true;
                flag++;
            }

            if (!this.isListBoxEqual())
            {
                flag++;
            }

            if (flag != 0)
            {
                this.appBtn.IsEnabled = true;
            }
            else
            {
                // With nothing changed, NeedReboot is cleared so a later OK click cannot prompt
                // for a reboot.
                NeedReboot = false;
                this.appBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns true when the displayed boot order matches beforeBootOptList entry by entry. An
        /// absent or empty list also counts as equal. The baseline must have at least as many
        /// entries as the list box, because it is indexed by the same i.
        /// </summary>
        private bool isListBoxEqual()
        {
            if (this.bootOptList != null)
            {
                if (this.bootOptList.Items.Count != 0)
                {
                    for (int i = 0; i < this.bootOptList.Items.Count; i++)
                    {
                        ListBoxItem temp = (ListBoxItem)this.bootOptList.Items[i];
                        // Compares the item text with the baseline at the same position. Any
                        // single swap from upBtn or downBtn makes this differ at two indices.
                        if (temp.Content.ToString() != this.beforeBootOptList[i])
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Applies pending changes only when Apply is enabled, offers a reboot if one is needed,
        /// and always closes the window afterwards.
        /// </summary>
        private void okBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.appBtn.IsEnabled)
            {
                ApplyOKBtnClick();
                if (NeedReboot)
                {
                    if (MessageBox.Show(ReadXml.LanguageXml.GetSingleString(1),
                        ReadXml.LanguageXml.GetSingleString(0), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        this.appBtn.IsEnabled = false;
                        // Reboot is requested before Close, so the window is still open while
                        // Operate.Reboot runs.
                        Operate.Reboot();
                        this.Close();
                    }
                    else
                    {
                        this.appBtn.IsEnabled = false;
                    }
                }
                else
                {
                    this.appBtn.IsEnabled = false;
                }
            }

            this.Close();
        }

        private void cancelBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Writes the changes, offers a reboot if one is needed, and then re-reads every setting.
        /// The re-read makes the baselines match what was just written, so Apply greys out until
        /// the next change.
        /// </summary>
        private void appBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ApplyOKBtnClick();
            if (NeedReboot)
            {
                if (MessageBox.Show(ReadXml.LanguageXml.GetSingleString(1),
                    ReadXml.LanguageXml.GetSingleString(0), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    this.appBtn.IsEnabled = false;
                    Operate.Reboot();
                    this.Close();
                }
                else
                {
                    this.appBtn.IsEnabled = false;
                    
                }
            }
            else
            {
                this.appBtn.IsEnabled = false;
                
            }

            // OperateInit reloads the controls and baselines from Operate, so the window reflects
            // the values that were actually stored.
            this.OperateInit();
        }

        /// <summary>
        /// Writes settings back through Operate. The owner text, the LAN pair and the button pair
        /// are written every time. The other settings are written only when they differ from their
        /// baseline. SetToVarible(0) is called last, after every setter.
        /// </summary>
        private void ApplyOKBtnClick()
        {
            Operate.SetOwnerString(this.ownerTxtBox.Text);

            if (this.issysLCDBtn != (this.sysLCDBtn.IsChecked))
            {
                // Writes the opposite of the old baseline. A previous system-LCD state (true)
                // means the user switched to auto, so 1 is written, matching GetDisplay's 1 for
                // auto.
                if (this.issysLCDBtn)
                {
                    Operate.SetDisplay(1);
                }
                else
                {
                    Operate.SetDisplay(0);
                }
            }
            if (!isListBoxEqual())
            {
                List<string> tempList = new List<string>();
                for (int i = 0; i < this.bootOptList.Items.Count; i++)
                {
                    tempList.Add(((ListBoxItem)this.bootOptList.Items[i]).Content.ToString());
                }
                // Sends every item's text in display order, including the hidden placeholders, so
                // the sequence keeps its full length.
                Operate.SetBootSequence(tempList);
            }
            if (this.isfastBtn != (this.fastBtn.IsChecked))
            {
                if (this.isfastBtn)
                {
                    Operate.SetFastBoot(0);
                }
                else
                {
                    Operate.SetFastBoot(1);
                }
            }
            if (this.isenableBtn != (this.enableBtn.IsChecked))
            {
                if (this.isenableBtn)
                {
                    Operate.SetPanelPowerOn(0);
                }
                else
                {
                    Operate.SetPanelPowerOn(1);
                }
            }

            if (this.iskeyEnableBtn != (this.keyEnableBtn.IsChecked))
            {
                if (this.iskeyEnableBtn)
                {
                    Operate.SetKeyboard(0);
                }
                else
                {
                    Operate.SetKeyboard(1);
                }
            }
            if (this.isspecialBtn != (this.specialBtn.IsChecked))
            {
                if (this.isspecialBtn)
                {
                    Operate.SetFnKeyMode(0);
                }
                else
                {
                    Operate.SetFnKeyMode(1);
                }
            }

            if (this.isusbEnableBtn != (this.usbEnableBtn.IsChecked))
            {
                if (this.isusbEnableBtn)
                {
                    Operate.SetUsb(0);
                }
                else
                {
                    Operate.SetUsb(1);
                }
            }
            if (this.isusb30EnableBtn != (this.usb3EnableBtn.IsChecked))
            {
                if (this.isusb30EnableBtn)
                {
                    Operate.SetUsb30(0);
                }
                else
                {
                    Operate.SetUsb30(1);
                }
            }

            // Built-in LAN is encoded inversely (0 means enabled) while wake-on-LAN is direct (1
            // means enabled), matching how OperateInit decodes GetLan.
            if (this.builtEnableBtn.IsChecked == true && this.wakeEnableBtn.IsChecked == true)
            {
                Operate.SetLan(0, 1);
            }
            else if (this.builtEnableBtn.IsChecked == true && this.wakeEnableBtn.IsChecked == false)
            {
                Operate.SetLan(0, 0);
            }
            else if (this.builtEnableBtn.IsChecked == false && this.wakeEnableBtn.IsChecked == true)
            {
                Operate.SetLan(1, 1);
            }
            else
            {
                Operate.SetLan(1, 0);
            }

            // The first value is beep, encoded inversely (0 means enabled). The second is the
            // function setting, encoded directly. This is the same layout GetButton returns.
            if (this.beepEnableBtn.IsChecked == true && this.funEnableBtn.IsChecked == true)
            {
                Operate.SetButton(0, 1);
            }
            else if (this.beepEnableBtn.IsChecked == true && this.funEnableBtn.IsChecked == false)
            {
                Operate.SetButton(0, 0);
            }
            else if (this.beepEnableBtn.IsChecked == false && this.funEnableBtn.IsChecked == true)
            {
                Operate.SetButton(1, 1);
            }
            else
            {
                Operate.SetButton(1, 0);
            }

            if (this.isbatteryBtn != (this.batteryBtn.IsChecked))
            {
                if (this.isbatteryBtn)
                {
                    Operate.SetSata(0);
                }
                else
                {
                    Operate.SetSata(1);
                }
            }
            // Called unconditionally after all the individual setters.
            Operate.SetToVarible(0);
        }

    }

}
