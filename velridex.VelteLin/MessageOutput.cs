/*
 * Shows a message either as a Windows Forms message box or as a console line, depending on the
 * static IsConsoleOutput flag read at each call. The message type picks the caption, the icon and
 * whether Yes/No buttons are offered. The boolean result lets callers branch on a question's
 * answer.
 */
using System;
using System.Windows.Forms;

namespace velridex.VelteLin
{
    public static class MessageOutput
    {
        /// <summary>
        /// The aliases map onto the seven base values, so Err, Error and ERROR behave the same, and
        /// Normal is Default.
        /// </summary>
        public enum MsgType
        {
            Default,
            InformationMessage,
            InformationQuestion,
            WarningMessage,
            WarningQuestion,
            ErrorMessage,
            ErrorQuestion,
            Normal = Default,
            Info = InformationMessage,
            Success = InformationMessage,
            Question = InformationQuestion,
            Verification = InformationQuestion,
            Warning = WarningMessage,
            YesNo = WarningQuestion,
            Err = ErrorMessage,
            Error = ErrorMessage,
            ERROR = ErrorMessage,
            ErrorBool = ErrorQuestion,
        }

        /// <summary>
        /// When true, no box is shown and OutputMessage returns true for every message type.
        /// </summary>
        public static bool IsConsoleOutput;

        /// <summary>
        /// Checked only on the console path.
        /// </summary>
        public static bool IsSilent;

        /// <summary>
        /// In GUI mode the result is the user's answer: Yes for questions, OK otherwise. In console
        /// mode it is always true, so questions are taken as Yes, and "[Y]" is added to show this.
        /// </summary>
        public static bool OutputMessage(string msg, MsgType msgType = MsgType.Default)
        {
            string caption;
            MessageBoxIcon icon;

            switch (msgType)
            {
                case MsgType.InformationMessage:
                case MsgType.InformationQuestion:
                    caption = "Information";
                    icon = MessageBoxIcon.Asterisk;
                    break;
                case MsgType.WarningMessage:
                case MsgType.WarningQuestion:
                    caption = "Warning";
                    icon = MessageBoxIcon.Warning;
                    break;
                case MsgType.ErrorMessage:
                case MsgType.ErrorQuestion:
                    caption = "Error";
                    icon = MessageBoxIcon.Hand;
                    break;
                // Default and any unnamed numeric value get an empty caption and no icon, so the
                // console line also has no caption prefix.
                default:
                    caption = "";
                    icon = MessageBoxIcon.None;
                    break;
            }

            MessageBoxButtons buttons;

            switch (msgType)
            {
                case MsgType.InformationQuestion:
                case MsgType.WarningQuestion:
                case MsgType.ErrorQuestion:
                    buttons = MessageBoxButtons.YesNo;

                    if (IsConsoleOutput) msg += " [Y]";
                    break;
                default:
                    buttons = MessageBoxButtons.OK;
                    break;
            }

            if (!IsConsoleOutput)
            {
                var res = MessageBox.Show(msg, caption, buttons, icon);
                return buttons == MessageBoxButtons.YesNo ? res == DialogResult.Yes : res == DialogResult.OK;
            }

            // Silent only mutes console output; message boxes ignore it.
            if (!IsSilent)
            {
                // For example, ErrorMessage with "Disk full" prints "Error: Disk full", while
                // Default prints just "Disk full".
                Console.WriteLine(caption + (!String.IsNullOrWhiteSpace(caption) ? ": " : "") + msg);
            }
            return true;
        }
    }
}
