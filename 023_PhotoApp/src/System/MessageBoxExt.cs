/*
 * Translates System.Windows.MessageBox-style calls into the app's own MessageWindow and
 * CustomMessageBoxNone dialogs. It maps WPF button and icon choices onto the custom enums. The
 * results come back as MessageBoxResult: Cancel, Yes and No map directly, and every other result
 * becomes OK.
 */
using PhotoApp.Enums;
using PhotoApp.UC;
using System;
using System.Windows;

namespace System
{
    /// <summary>
    /// Shows the application's custom message windows through an API
    /// shaped like System.Windows.MessageBox.
    /// </summary>
    public class MessageBoxExt
    {
        public static bool MsgShowing { get; internal set; }

        /// <summary>
        /// Shows text in a MessageWindow with no buttons and the Success icon, passing true as the
        /// fifth argument. The timeout parameter is not passed on.
        /// </summary>
        public static System.Windows.MessageBoxResult ShowAutoClose(string text, int timeout = 300, bool showInHistScreen = false, string msgid = "")
        {
            var button = CustomMessageBoxButton.None;
            CustomMessageBoxIcon icon = CustomMessageBoxIcon.Success;
            var result = MessageWindow.Show(text, "", button, icon, true, showInHistScreen: showInHistScreen, msgid: msgid);
            switch (result)
            {
                case CustomDialogResult.Cancel:
                    return MessageBoxResult.Cancel;
                case CustomDialogResult.Yes:
                    return MessageBoxResult.Yes;
                case CustomDialogResult.No:
                    return MessageBoxResult.No;
            }
            // Any result outside Cancel, Yes and No, including OK, ends up here.
            return MessageBoxResult.OK;
        }

        public static System.Windows.MessageBoxResult ShowAutoClose_None(int timeout = 300, string msgid = "")
        {
            var button = CustomMessageBoxButton.None;
            CustomMessageBoxIcon icon = CustomMessageBoxIcon.Success;
            // Shows an empty no-button box, always in the hist screen mode whatever the caller
            // wants.
            var result = CustomMessageBoxNone.Show("", "", button, icon, showInHistScreen: true, msgid: msgid);
            switch (result)
            {
                case CustomDialogResult.Cancel:
                    return MessageBoxResult.Cancel;
                case CustomDialogResult.Yes:
                    return MessageBoxResult.Yes;
                case CustomDialogResult.No:
                    return MessageBoxResult.No;
            }
            return MessageBoxResult.OK;
        }

        internal static void CloseMsg(string net_msg_id_ok)
        {
            // A blank id is ignored. Any other id is closed in both window types, because it may
            // belong to either.
            if (string.IsNullOrWhiteSpace(net_msg_id_ok)) return;
            MessageWindow.CloseMsg(net_msg_id_ok);
            CustomMessageBoxNone.CloseMsg(net_msg_id_ok);
        }

        public static void DismissIfShowing()
        {
            // Asks both window types to dismiss whatever they currently show.
            MessageWindow.DismissCurrentIfShowing();
            CustomMessageBoxNone.DismissCurrentIfShowing();
        }

        internal static MessageBoxResult Show(string msg, string title = "", MessageBoxButton msgBtn = MessageBoxButton.OK, MessageBoxImage msgIco = MessageBoxImage.None,
            bool show_ignore_opation = false, Action<bool> ignore_opation_callback = null, bool showInHistScreen = false, string msgid = "", string btn_yes_text = "", string btn_no_text = "")
        {
            CustomMessageBoxButton button = CustomMessageBoxButton.None;
            CustomMessageBoxIcon icon = CustomMessageBoxIcon.None;
            // YesNoCancel collapses to YesNo, so no Cancel button is offered. OK and any other
            // choice show no buttons at all.
            switch (msgBtn)
            {
                case MessageBoxButton.OKCancel:
                    button = CustomMessageBoxButton.OKCancel;
                    break;
                case MessageBoxButton.YesNo:
                case MessageBoxButton.YesNoCancel:
                    button = CustomMessageBoxButton.YesNo;
                    break;
                default:
                    button = CustomMessageBoxButton.None;
                    break;
            }
            // WPF's Error, Warning and Information share values with Hand, Exclamation and
            // Asterisk, so they map to Error, Warning and Success. Question, None and anything
            // else fall back to Warning.
            switch (msgIco)
            {
                case MessageBoxImage.Hand:
                    icon = CustomMessageBoxIcon.Error;
                    break;
                case MessageBoxImage.Exclamation:
                    icon = CustomMessageBoxIcon.Warning;
                    break;
                case MessageBoxImage.Asterisk:
                    icon = CustomMessageBoxIcon.Success;
                    break;
                default:
                    icon = CustomMessageBoxIcon.Warning;
                    break;
            }
            var result = MessageWindow.Show(msg, title, button, icon, false, show_ignore_opation, ignore_opation_callback, showInHistScreen: showInHistScreen, msgid: msgid, btn_yes_text: btn_yes_text, btn_no_text: btn_no_text);
            switch (result)
            {
                case CustomDialogResult.Cancel:
                    return MessageBoxResult.Cancel;
                case CustomDialogResult.Yes:
                    return MessageBoxResult.Yes;
                case CustomDialogResult.No:
                    return MessageBoxResult.No;
            }
            return MessageBoxResult.OK;
        }
    }
}
