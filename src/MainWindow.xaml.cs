/*
 * Checks at startup whether the process runs as an administrator. If it does, it makes sure an
 * authorization folder exists under ProgramData on the system drive and gives Everyone full
 * control of it, inherited by subfolders and files. If it does not, it shows a warning instead.
 * Each path ends with a message box and then closes the window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;

namespace POSRunAsAdminRemover {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        public string StatusText { get; set; }

        public MainWindow() {
            InitializeComponent();

            // The work runs inside the constructor, before the window is ever shown, so the user
            // sees only the message boxes.
            if (IsAdministrator()) {
                RemoveStartAsAdmin();
            }
            else {
                MessageBox.Show("Please start the application in Administrator mode."
                    + Environment.NewLine + "(Right click and select 'Run as Administrator')",
                    "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                Close();
            }

        }

        public void RemoveStartAsAdmin() {
            // The drive root is taken from the system folder: for example, C:\Windows\system32
            // gives "C:\". Because that root already ends in a backslash, the concatenation below
            // yields C:\ProgramData\...
            string driveLetter = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
            string destinationDirectory = driveLetter + @"ProgramData\Intuit\Common\Authorization";
            try {
                if (!Directory.Exists(destinationDirectory)) {
                    Directory.CreateDirectory(destinationDirectory);
                }
                // Any exception from creating the folder or changing its permissions, such as
                // access being denied, falls into the catch below. The catch shows a generic
                // message with no detail.
                AddEveryoneWithFullControl(destinationDirectory);
                MessageBox.Show("Process completed successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }
            catch (Exception) {
                MessageBox.Show("An unexpected error occurred while executing!"
                    + Environment.NewLine + "Please contact Intuit technical support!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }
        }

        private void AddEveryoneWithFullControl(string folderPath) {
            DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
            // This security object starts empty rather than being read from the folder. The
            // explicit rules written back are therefore only the single rule added below.
            DirectorySecurity directorySecurity = new DirectorySecurity();

            // Create a SecurityIdentifier for "Everyone"
            SecurityIdentifier everyoneSID = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

            // Create a FileSystemAccessRule for "Everyone" with FullControl
            FileSystemAccessRule rule = new FileSystemAccessRule(
                everyoneSID,
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow);

            // Add the rule to the directory security settings
            directorySecurity.AddAccessRule(rule);

            // Apply the new security settings to the directory
            directoryInfo.SetAccessControl(directorySecurity);
        }

        private static bool IsAdministrator() {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // This checks the current process token. Under UAC, an administrator account running
            // without elevation usually reports false here.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

    }
}
