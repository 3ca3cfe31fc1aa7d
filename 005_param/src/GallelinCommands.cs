/*
 * Resolves named commands through a shared lookup, and opens the Gallelin dialog only once a
 * connection flag parameter reads true. When the flag is false, a blocking connect dialog is shown
 * first and the flag is read again. One dialog instance is kept in a field and brought forward
 * rather than recreated.
 */
using System.Windows.Input;
using Bravevia.Motion.IDE;
using Bravevia.Utility;

namespace param
{
    public static class GallelinCommands
    {
        /// <summary>
        /// Each property below calls this on every access, so no command is cached here.
        /// </summary>
        public static ICommand GetCommand(string commandName)
        {
            return MCCommands.GetCommand(commandName);
        }

        public static ICommand GallelinCmd
        {
            get { return GetCommand("GallelinCommand"); }
        }

        public static ICommand GallelinCommunicatBtnCmd
        {
            get { return GetCommand("GallelinCommunicatBtnCommand"); }
        }

        public static ICommand GallelinCmdConnect
        {
            get { return GetCommand("GallelinCommandConnect"); }
        }

    }

    public class ShowFtcGallelinDlgCommand : CommandBase
    {
        FtcGallelinDlg m_FtcGallelinDlg = null;

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            ParameterNode<bool> isConnectedParam = (ParameterNode<bool>)Ui.GetParameter("FTCGallelin0_IsConnected");
            bool isConnected = (bool)isConnectedParam.Value;
            if (!isConnected)
            {
                string paramName = isConnectedParam.ParameterProperty.Name;
                FtcGallelinConnect connect = new FtcGallelinConnect(paramName);
                connect.ShowDialog();
                // The parameter is fetched again after the connect dialog closes, so a connection
                // made there is seen.
                isConnectedParam = (ParameterNode<bool>)Ui.GetParameter("FTCGallelin0_IsConnected");
                isConnected = (bool)isConnectedParam.Value;
            }

            if(isConnected)
            {
                // A missing dialog, or one whose Activate returns false, is replaced by a new one.
                if(m_FtcGallelinDlg == null || !m_FtcGallelinDlg.Activate())
                {
                    m_FtcGallelinDlg = new FtcGallelinDlg();
                    m_FtcGallelinDlg.Show();
                }
            }
        }
    }
}
