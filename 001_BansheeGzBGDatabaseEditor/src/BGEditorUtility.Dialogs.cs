using System;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Dialogs and error handling. Messages take BGUtil.Format parameters ($ placeholders).
    /// Exit* show a dialog and then abort the current GUI pass with GUIUtility.ExitGUI (an
    /// ExitGUIException), so the code after them does not run; Throw throws a BGException that a
    /// surrounding CatchException shows in a dialog.
    /// </summary>
    public static partial class BGEditorUtility
    {
        private const string ErrorTitle = "Error";
        private const string InfoTitle = "Information";
        private const string OkButton = "Ok";

        //================================================================================================
        //                                              Confirm
        //================================================================================================

        /// <summary>
        /// A Yes/No dialog; true if the user pressed Yes.
        /// </summary>
        public static bool Confirm(string message)
        {
            return EditorUtility.DisplayDialog("Confirmation", message, "Yes", "No");
        }

        /// <summary>
        /// Runs the action if the user confirms; returns the user's answer.
        /// </summary>
        public static bool Confirm(string message, Action action)
        {
            if (!Confirm(message)) return false;
            action();
            return true;
        }

        //================================================================================================
        //                                              Info
        //================================================================================================
        public static void ShowInfo(string message, params object[] parameters)
        {
            EditorUtility.DisplayDialog(InfoTitle, Format(message, parameters), OkButton);
        }

        /// <summary>
        /// An information dialog, or an error dialog if error is true.
        /// </summary>
        public static void ShowInfo(string message, bool error)
        {
            EditorUtility.DisplayDialog(error ? ErrorTitle : InfoTitle, message, OkButton);
        }

        /// <summary>
        /// Shows the message only if the condition is true, and returns the condition, so a caller
        /// can stop: if (ShowInfo(x == null, "...")) return;
        /// </summary>
        public static bool ShowInfo(bool condition, string message, params object[] parameters)
        {
            if (!condition) return false;
            EditorUtility.DisplayDialog(InfoTitle, Format(message, parameters), OkButton);
            return true;
        }

        //================================================================================================
        //                                              Exit
        //================================================================================================

        /// <summary>
        /// Shows the error and aborts the GUI pass.
        /// </summary>
        public static void Exit(string message, params object[] parameters)
        {
            EditorUtility.DisplayDialog(ErrorTitle, Format(message, parameters), OkButton);
            GUIUtility.ExitGUI();
        }

        /// <summary>
        /// If the condition is true, shows the error and aborts the GUI pass.
        /// </summary>
        public static void ExitIf(bool condition, string message, params object[] parameters)
        {
            if (!condition) return;
            Exit(message, parameters);
        }

        /// <summary>
        /// Shows the information (a success message) and aborts the GUI pass.
        /// </summary>
        public static void ExitOk(string message, params object[] parameters)
        {
            EditorUtility.DisplayDialog(InfoTitle, Format(message, parameters), OkButton);
            GUIUtility.ExitGUI();
        }

        public static void ExitOkIf(bool condition, string message, params object[] parameters)
        {
            if (!condition) return;
            ExitOk(message, parameters);
        }

        //================================================================================================
        //                                              Exceptions
        //================================================================================================

        /// <summary>
        /// Throws a BGException with the message if the condition is true.
        /// </summary>
        public static void Throw(bool condition, string message, params object[] parameters)
        {
            if (!condition) return;
            throw new BGException(Format(message, parameters));
        }

        /// <summary>
        /// Runs the action. An exception is shown in an error dialog (its text from
        /// messageProvider if given), logged to the console unless it is a BGException, and then
        /// onError runs. ExitGUIException is passed on, because it is how a GUI pass is aborted.
        /// With refreshAll, the main window's active view is rebuilt and repainted afterwards.
        /// Returns true if the action failed.
        /// </summary>
        public static bool CatchException(Action action, Action onError = null, Func<Exception, string> messageProvider = null,
            bool refreshAll = false)
        {
            var failed = false;
            try
            {
                action();
            }
            catch (ExitGUIException)
            {
                throw;
            }
            catch (Exception e)
            {
                failed = true;
                var cause = Unwrap(e);
                if (!(cause is BGException)) Debug.LogException(cause);
                var message = messageProvider != null ? messageProvider(cause) : GetMessage(cause);
                EditorUtility.DisplayDialog(ErrorTitle, message, OkButton);
                onError?.Invoke();
            }

            if (refreshAll)
            {
                BGRepoWindow.ResetActiveView();
                BGRepoWindow.RepaintInstance();
            }

            return failed;
        }

        /// <summary>
        /// The message of the exception (of the real cause for reflection wrappers), or the
        /// exception's type name if it has no message.
        /// </summary>
        public static string GetMessage(Exception exception)
        {
            if (exception == null) return "Unknown error";
            var cause = Unwrap(exception);
            return string.IsNullOrEmpty(cause.Message) ? cause.GetType().Name : cause.Message;
        }

        private static Exception Unwrap(Exception exception)
        {
            while (exception is TargetInvocationException && exception.InnerException != null) exception = exception.InnerException;
            return exception;
        }

        private static string Format(string message, object[] parameters)
        {
            if (message == null) return "";
            return parameters == null || parameters.Length == 0 ? message : BGUtil.Format(message, parameters);
        }
    }
}
