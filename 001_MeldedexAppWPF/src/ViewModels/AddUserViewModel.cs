/*
 * Drives the add-or-edit user dialog. The constructor used picks the mode: the one taking a
 * username edits, and the parameterless one creates. CreateUser trims the name, ignores blank
 * input, checks for duplicates with a new QualityControlService, and in create mode saves through
 * CreateNewQcUser. The outcome is reported through CanSaveUser. In edit mode nothing is saved
 * here, and true only signals that the name passed the checks.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Controls;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.Common.Resources.Languages;
using Meldedex.Logging;

namespace Meldedex.App.WPF.ViewModels;

public partial class AddUserViewModel : ViewModelBase
{
    private readonly bool _isEditing;
    /// <summary>
    /// Null until a save or edit attempt completes, then true or false.
    /// </summary>
    private bool? _canSaveUser;
    private string _testUserName;

    public AddUserViewModel(string username)
    {
        TestUserName = username;
        TitleText = I18N.FormattedString("EditX", username);
        CreateButtonText = I18N.LocalString("Update");

        // Only this constructor sets edit mode.
        _isEditing = true;
    }

    public AddUserViewModel()
    {
        TitleText = I18N.LocalString("AddUser");
        CreateButtonText = I18N.LocalString("Create");
    }

    public string TitleText { get; }
    public string CreateButtonText { get; }

    public bool? CanSaveUser
    {
        get => _canSaveUser;
        set => SetProperty(ref _canSaveUser, value);
    }

    public string TestUserName
    {
        get => _testUserName;
        set => SetProperty(ref _testUserName, value);
    }

    [RelayCommand]
    private void CreateUser()
    {
        // Writes the trimmed name back so the bound field shows it.
        TestUserName = TestUserName?.Trim();

        if (string.IsNullOrWhiteSpace(TestUserName))
        {
            // Blank input leaves CanSaveUser unchanged and shows no error.
            return;
        }

        LoggerService.LogInfo($"AddUserView - Attempting to create user: {TestUserName}");

        IQualityControl qc = new QualityControlService();

        // The duplicate check runs in both modes, so renaming to an existing name shows the error
        // and leaves CanSaveUser as it was.
        var isUserDuplicate = qc.IsQCUserDuplicate(TestUserName);
        if (isUserDuplicate)
        {
            LoggerService.LogWarning($"AddUserView - Duplicate user detected: {TestUserName}");
            ErrorPopUp.ShowError(I18N.FormattedString("XUserAlreadyExists", TestUserName));
        }
        else if (_isEditing)
        {
            CanSaveUser = true;
        }
        else
        {
            var isSaved = CreateNewQcUser();
            if (!isSaved)
            {
                LoggerService.LogError("AddUserView - User could not be saved");
                ErrorPopUp.ShowError(I18N.LocalString("UserSaveError"));
                CanSaveUser = false;
            }
            else
            {
                LoggerService.LogInfo("AddUserView - User successfully saved.");
                CanSaveUser = true;
            }
        }
    }

    private bool CreateNewQcUser()
    {
        LoggerService.LogDebug("AddUserView - Saving user: " + TestUserName);
        try
        {
            IQualityControl qc = new QualityControlService();
            var success = qc.CreateQualityControlUser(TestUserName);

            // A nonzero result counts as saved. Any exception below is reported as false.
            return success != 0;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
