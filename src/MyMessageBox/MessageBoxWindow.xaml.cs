using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using SelsaTia.ReadXml;

namespace SelsaTia.MyMessageBox
{
    /// <summary>
    /// The start-up password prompt, the dialogs that register and remove the password, and About.
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        /// <summary>
        /// Set when the password given to remove it was wrong; MainWindow counts the failure.
        /// </summary>
        public bool unRegisterPasswordError;

        private bool isStartup;
        private bool first;
        private bool unregister;
        private string password;

        /// <summary>
        /// 启动时的密码输入框: the supervisor password opens every tab, the user password only the
        /// general and password tabs. Cancel closes it, which ends the program.
        /// </summary>
        public MessageBoxWindow(string message)
        {
            InitializeComponent();
            LanguageXml.LoadXml();
            SetTexts(message.Length == 0 ? LanguageXml.GetSingleString(4) : message);
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.isStartup = true;
        }

        /// <summary>
        /// 密码对话框: enter a new password (first), confirm it against the first entry, or remove
        /// it (unregister). DialogResult tells MainWindow whether it was accepted.
        /// </summary>
        public MessageBoxWindow(bool first, bool unregister, string password, bool isPassword, double left, double top, double width, double height)
        {
            InitializeComponent();
            this.first = first;
            this.unregister = unregister;
            this.password = password;
            SetTexts(LanguageXml.GetSingleString(unregister ? 9 : (first ? 6 : 7)));
            CenterOver(left, top, width, height);
        }

        /// <summary>
        /// 关于: the program's title and version; OK closes it.
        /// </summary>
        public MessageBoxWindow(double left, double top, double width, double height)
        {
            InitializeComponent();
            SetTexts(LanguageXml.GetButtonContents(true)[5] + "\n" + LanguageXml.GetSingleString(10) + " "
                + Assembly.GetExecutingAssembly().GetName().Version);
            this.passwordBox.Visibility = Visibility.Collapsed;
            this.cancelBtn.Visibility = Visibility.Collapsed;
            CenterOver(left, top, width, height);
        }

        private void SetTexts(string message)
        {
            List<string> buttons = LanguageXml.GetButtonContents(true);
            this.Title = buttons[5];
            this.okBtn.Content = buttons[0];
            this.cancelBtn.Content = buttons[1];
            this.messageText.Text = message;
        }

        private void CenterOver(double left, double top, double width, double height)
        {
            this.Left = left + (width - this.Width) / 2;
            this.Top = top + (height - this.Height) / 2;
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            string entry = this.passwordBox.Password;
            if (this.isStartup)
            {
                if (Operate.VerifyAdminPwd(entry))
                {
                    new MainWindow(true).Show();
                    this.Close();
                }
                else if (Operate.VerifyUserPwd(entry))
                {
                    new MainWindow(false).Show();
                    this.Close();
                }
                else
                {
                    Refuse(5);
                }
            }
            else if (this.passwordBox.Visibility != Visibility.Visible)
            {
                // About
                this.Close();
            }
            else if (this.unregister)
            {
                if (Operate.VerifyUserPwd(entry))
                {
                    Operate.ClearUserPwd();
                    this.DialogResult = true;
                }
                else
                {
                    this.unRegisterPasswordError = true;
                    this.DialogResult = false;
                }
            }
            else if (this.first)
            {
                if (entry.Length != 0)
                {
                    this.DialogResult = true;
                }
            }
            else if (entry == this.password)
            {
                this.DialogResult = true;
            }
            else
            {
                Refuse(8);
            }
        }

        /// <summary>
        /// Shows the index-th message in place of the prompt and clears the entry for another try.
        /// </summary>
        private void Refuse(int index)
        {
            this.messageText.Text = LanguageXml.GetSingleString(index);
            this.passwordBox.Clear();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.isStartup)
            {
                this.Close();
            }
            else
            {
                this.DialogResult = false;
            }
        }
    }
}
