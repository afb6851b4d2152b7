/*
 * Builds Revit TaskDialogs with a shared setup: the same dialog Id, the given title shown without
 * Revit's automatic prefix, and cancellation allowed. Each method fills in the dialog, shows it
 * modally and returns the button the user chose. The variants differ only in icon, buttons,
 * footer, an optional command link or a verification checkbox.
 */
using System.Diagnostics;
using Autodesk.Revit.UI;

namespace WelvaTra.Shared.Revit;

internal static class TaskDialogEx
{
    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these helpers rather than into them.
    /// </summary>
    [DebuggerStepThrough]
    public static TaskDialogResult ShowError(string title, string mainInstruction, string mainContent)
    {
        // Fixed error icon and a single OK button, which is also the default.
        TaskDialog taskDialog = new TaskDialog(title)
        {
            Id = "ID_TaskDialogEx",
            MainIcon = TaskDialogIcon.TaskDialogIconError,
            Title = title,
            TitleAutoPrefix = false,
            AllowCancellation = true,
            MainInstruction = mainInstruction,
            MainContent = mainContent,
            CommonButtons = TaskDialogCommonButtons.Ok,
            DefaultButton = TaskDialogResult.Ok
        };

        return taskDialog.Show();
    }

    [DebuggerStepThrough]
    public static TaskDialogResult Show(string title, string mainInstruction, string mainContent, string footerText, TaskDialogCommonButtons buttons, TaskDialogResult defaultButton, TaskDialogIcon icon)
    {
        TaskDialog taskDialog = new TaskDialog(title)
        {
            Id = "ID_TaskDialogEx",
            MainIcon = icon,
            Title = title,
            TitleAutoPrefix = false,
            AllowCancellation = true,
            MainInstruction = mainInstruction,
            MainContent = mainContent,
            FooterText = footerText,
            CommonButtons = buttons,
            DefaultButton = defaultButton
        };

        return taskDialog.Show();
    }

    [DebuggerStepThrough]
    public static TaskDialogResult ShowWithCommand(string title, string mainInstruction, string mainContent, string footerText, string commandLink1Text, TaskDialogCommonButtons buttons, TaskDialogResult defaultButton, TaskDialogIcon icon)
    {
        var dlg = new TaskDialog(title)
        {
            Id = "ID_TaskDialogEx",
            MainIcon = icon,
            Title = title,
            TitleAutoPrefix = false,
            AllowCancellation = true,
            MainInstruction = mainInstruction,
            MainContent = mainContent,
            FooterText = footerText,
            CommonButtons = buttons,
            DefaultButton = defaultButton
        };

        // With null or empty text no link is added and only the common buttons appear; when the
        // link is chosen, Show returns TaskDialogResult.CommandLink1.
        if (!string.IsNullOrEmpty(commandLink1Text))
        {
            dlg.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, commandLink1Text);
        }

        return dlg.Show();
    }

    [DebuggerStepThrough]
    public static TaskDialogResult ShowWithVerification(string title, string mainInstruction, string mainContent, string footerText, string verificationText, TaskDialogCommonButtons buttons, TaskDialogIcon icon, out bool wasVerificationChecked)
    {
        // The default button is always OK here, regardless of which buttons are passed.
        var dlg = new TaskDialog(title)
        {
            Id = "ID_TaskDialogEx",
            MainIcon = icon,
            Title = title,
            TitleAutoPrefix = false,
            AllowCancellation = true,
            MainInstruction = mainInstruction,
            MainContent = mainContent,
            FooterText = footerText,
            VerificationText = verificationText,
            CommonButtons = buttons,
            DefaultButton = TaskDialogResult.Ok
        };

        var result = dlg.Show();
        // The checkbox state is read only after Show returns, so it is captured before the result
        // is handed back.
        wasVerificationChecked = dlg.WasVerificationChecked();
        return result;
    }
}
