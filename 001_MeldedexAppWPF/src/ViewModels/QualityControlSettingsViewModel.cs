/*
 * Backs the quality-control settings screen with three lists: devices, users with their newest
 * test, and all tests ordered newest first. The constructor fills each list once from
 * IQualityControl. After that, the lists change only when a delete command removes a row or a
 * rename updates a name; nothing reloads from the service. Deletes are refused for a user, device
 * or test that has a test dated today in local time, and for a device the service reports as
 * current. Exit goes to the QC page or the dashboard, depending on the SDK's QC flag.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Controls;
using Meldedex.App.WPF.Models;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.PopUp;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.ViewModels;
using Meldedex.App.WPF.Views;
using Meldedex.Common.Domain;
using Meldedex.Common.Enums;
using Meldedex.Common.Resources.Languages;
using Meldedex.Logging;
using QCDevice = Meldedex.Common.Domain.DomainQCDevice;
using QCUser = Meldedex.Common.Domain.QCUser;

namespace Meldedex.App.WPF.ViewModels;

/// <summary>
/// Represents the view model for Quality Control Settings.
/// </summary>
public partial class QualityControlSettingsViewModel : ViewModelBase
{
    /// <summary>
    /// The ObservableCollection of QCDeviceViewModels.
    /// </summary>
    public ObservableCollection<QCDeviceViewModel> DeviceViewModels { get; }

    /// <summary>
    /// The ObservableCollection of QCUserInfoViewModels.
    /// </summary>
    public ObservableCollection<QCUserInfoViewModel> UserViewModels { get; }

    /// <summary>
    /// The ObservableCollection of QCTestViewModels.
    /// </summary>
    public ObservableCollection<QCTestViewModel> TestViewModels { get; }

    /// <summary>
    /// Injected service and the only data source; every populate and command call goes through it.
    /// </summary>
    private readonly IQualityControl _qualityControlService;

    /// <summary>
    /// Initializes a new instance of the QualityControlSettingsViewModel class.
    /// </summary>
    public QualityControlSettingsViewModel(IQualityControl qualityControlService)
    {
        _qualityControlService = qualityControlService;
        // The devices list is filled first, then users, then tests, with one service query for
        // each list.
        DeviceViewModels = new ObservableCollection<QCDeviceViewModel>(PopulateDevices());
        UserViewModels = new ObservableCollection<QCUserInfoViewModel>(PopulateUsers());
        // PopulateTests sorts tests only within each user, so this second sort interleaves tests
        // across users into one timeline with the newest at the top.
        TestViewModels = new ObservableCollection<QCTestViewModel>(PopulateTests().OrderByDescending(x => x.TestDateTime));
    }

    #region Populates

    /// <summary>
    /// Populates a list of DeviceViewModel objects with information about quality control devices.
    /// </summary>
    /// <returns>A list of DeviceViewModel objects representing quality control devices.</returns>
    private List<QCDeviceViewModel> PopulateDevices()
    {
        LoggerService.LogDebug("DevicesTabContentView - Populating devices list.");
        // One row is produced per device the service returns, kept in the service's order.
        var qcDevices = _qualityControlService.GetQualityControlDevices();
        var deviceViewModels = new List<QCDeviceViewModel>();

        foreach (var qcDevice in qcDevices)
        {
            var deviceViewModel = new QCDeviceViewModel { DeviceId = qcDevice.Id, DeviceSerialNumber = qcDevice.SerialNumber, DeviceCurrentStatus = qcDevice.QCStatus };
            deviceViewModels.Add(deviceViewModel);
        }
        LoggerService.LogDebug("DevicesTabContentView - Devices list populated.");
        return deviceViewModels;
    }

    /// <summary>
    /// Populates the user information list.
    /// </summary>
    /// <returns>A list of UserViewModel objects containing user information.</returns>
    private List<QCUserInfoViewModel> PopulateUsers()
    {
        List<QCUserInfoViewModel> userViewModels = new List<QCUserInfoViewModel>();

        // This call passes false, while PopulateTests passes true, so the users tab and the tests
        // tab come from different queries.
        var qualityControldataList = _qualityControlService.GetQualityControlUsersAndTests(false);
        foreach (var data in qualityControldataList)
        {
            var userViewModel = new QCUserInfoViewModel()
            {
                UserId = data.UserId,
                UserName = data.QualityControlUserName,
                UserStatus = data.LastUserStatus?.ToResourceString(),
                DeviceSerialNumber = data.DeviceSerialNumber
            };
            var qualityControlUserTests = data.QualityControlUserTests;
            // The newest test, whatever its status. An empty list gives null from MaxBy, so the
            // last-test fields stay null.
            QualityControlUserTest lastQualityControlUserTest = qualityControlUserTests != null ? qualityControlUserTests.MaxBy(x => x.TestDateTime) : null;

            // Users without tests keep null score, result and date, which the row shows as empty.
            if (lastQualityControlUserTest != null)
            {
                userViewModel.LastPositiveTestScoreInPpb = lastQualityControlUserTest.Score;
                userViewModel.LastPositiveTestResult = lastQualityControlUserTest.TestStatus;
                userViewModel.LastPositiveTestDateTime = lastQualityControlUserTest.TestDateTime;
            }
            userViewModels.Add(userViewModel);
        }

        LoggerService.LogDebug($"Loaded {userViewModels.Count} users in UsersTabContentView.");
        return userViewModels;
    }

    private List<QCTestViewModel> PopulateTests()
    {
        LoggerService.LogInfo($"Loading tests in TestsTabContentView.");
        List<QCTestViewModel> testViewModels = new List<QCTestViewModel>();
        // Entries whose test list is null add no rows; the others add one row per test.
        var qualityControldataList = _qualityControlService.GetQualityControlUsersAndTests(true);
        foreach (var data in qualityControldataList)
        {
            var qualityControlUserTests = data.QualityControlUserTests;
            if(qualityControlUserTests != null)
            {
                // Within each user, tests are ordered newest first; the constructor reorders the
                // whole list afterwards.
                var qualityControlUserTestsByDescendingOrder = qualityControlUserTests.OrderByDescending(x => x.TestDateTime);
                foreach( var qualityControlUserTest in qualityControlUserTestsByDescendingOrder )
                {
                    // TestType, TestStatus and DeviceType must be set on every test, because
                    // .Value on a null one throws and stops the view model from being built.
                    var testViewModel = new QCTestViewModel()
                    {
                        TestId = qualityControlUserTest.Id,
                        DeviceSerialNumber = data.DeviceSerialNumber,
                        UserName = data.QualityControlUserName,
                        TestType = qualityControlUserTest.TestType.Value.ToResourceString(),
                        TestDateTime = qualityControlUserTest.TestDateTime,
                        Score = qualityControlUserTest.Score,
                        Result = qualityControlUserTest.TestStatus.Value,
                        ConnectionType = qualityControlUserTest.DeviceType.Value
                    };
                    testViewModels.Add(testViewModel);
                }
            }
        }
        LoggerService.LogDebug($"Loaded {testViewModels.Count} tests in TestsTabContentView.");
        return testViewModels;
    }
    #endregion
    #region Commands
    /// <summary>
    /// Command to rename the QualityControlUserName of the selected QCUserInfoViewModel.
    /// </summary>
    /// <param name="selectedUser"></param>
    [RelayCommand]
    private void RenameUser(QCUserInfoViewModel selectedUser)
    {
        // With no row selected, the command does nothing.
        if (selectedUser == null)
            return;

        // The dialog opens prefilled with the current name.
        var addUserViewModel = new AddUserViewModel(selectedUser.UserName);
        var addUserView = new AddUserView
        {
            DataContext = addUserViewModel,
            Owner = Application.Current.MainWindow
        };
        // The row is renamed only when the dialog returns true and the service reports success;
        // otherwise the old name stays and no message is shown.
        if (addUserView.ShowDialog() == true)
        {
            if (_qualityControlService.UpdateQualityControlUserUsername(selectedUser.UserId, addUserViewModel.TestUserName))
            {
                // Because UserName uses SetProperty, the bound row shows the new name without a
                // reload.
                selectedUser.UserName = addUserViewModel.TestUserName;
            }
        }
    }
    /// <summary>
    /// Command to delete the selected QCUserInfoViewModel.
    /// </summary>
    /// <param name="selectedUser">The selected QCUserInfoViewModel.</param>
    [RelayCommand]
    private void DeleteUser(QCUserInfoViewModel selectedUser)
    {
        if (selectedUser == null)
            return;

        LoggerService.LogInfo($"Attempting to delete user: {selectedUser.UserName}");

        // All tests are fetched fresh from the service rather than read from TestViewModels, so
        // the check counts every stored test for this user.
        var qualityControldataList = _qualityControlService.GetQualityControlTests();

        //Creating a filtered list w.r.t the selected user from all user list
        var resultTestsForSelectedUser = qualityControldataList.Where(x => x.UserId == selectedUser.UserId);

        //Checks if any test by the user is conducted on the same day
        if (resultTestsForSelectedUser.Any(x => x.TestDateTime.Date == DateTime.Today))
        {
            // A test at any time today blocks the delete; a test from yesterday does not.
            ErrorPopUpService.Instance.ShowError(I18N.LocalString("CannotDeleteQcUser"));
        }
        else
        {
            // The service delete runs before the row is removed, so a failure leaves the row in
            // place; it is only logged and the user sees nothing.
            try
            {
                _qualityControlService.DeleteUser(selectedUser.UserId);
                UserViewModels.Remove(selectedUser);
                LoggerService.LogDebug($"User {selectedUser.UserName} deleted successfully.");
            }
            catch (Exception ex)
            {
                LoggerService.LogError($"Error deleting user {selectedUser.UserName}: {ex.Message}");
            }
        }
    }

    /// <summary>
    /// Command to delete the selected QCDeviceViewModel.
    /// </summary>
    /// <param name="selectedDevice">The selected QCDeviceViewModel.</param>
    [RelayCommand]
    private void DeleteDevice(QCDeviceViewModel selectedDevice)
    {
        if (selectedDevice == null)
        {
            LoggerService.LogWarning($"DevicesTabContentView - No device selected for deletion.");
            return;
        }

        LoggerService.LogInfo($"DevicesTabContentView -" +
            $" Attempting to delete device with ID: {selectedDevice.DeviceId}");

        // A current device is never deleted; only a modal warning is shown.
        bool isCurrentDevice = _qualityControlService.IsCurrentDevice(selectedDevice.DeviceId);
        if (isCurrentDevice)
        {
            LoggerService.LogWarning($"DevicesTabContentView - Attempting to delete current device.");
            Window warningWindow = new AddCurrentDeviceWarningView()
            {
                Owner = Application.Current.MainWindow
            };
            warningWindow.ShowDialog();
        }
        else
        {
            // The same rule as for users: any stored test on this device dated today blocks the
            // delete.
            var qualityControldataList = _qualityControlService.GetQualityControlTests();

            //Creating a filtered list w.r.t the selected device from all devices list
            var resultTestsForSelectedDevice = qualityControldataList.Where(x => x.DeviceId == selectedDevice.DeviceId);

            //Checks if any test on the device is conducted on the same day
            if (resultTestsForSelectedDevice != null && resultTestsForSelectedDevice.Any(x => x.TestDateTime.Date == DateTime.Today))
            {
                ErrorPopUpService.Instance.ShowError(I18N.LocalString("CannotDeleteQcDevice"));
            }
            else
            {
                // An exception from DeleteDevice is not caught here, and the row is removed only
                // after the call returns.
                _qualityControlService.DeleteDevice(selectedDevice.DeviceId);
                LoggerService.LogInfo($"DevicesTabContentView - Device deleted.");
                // Rows in the users and tests lists that refer to this device's serial number are
                // left as they are.
                DeviceViewModels.Remove(selectedDevice);
            }
        }
    }

    /// <summary>
    /// Command to delete the selected TestViewModel.
    /// </summary>
    /// <param name="selectedTest">The selected TestViewModel.</param>
    [RelayCommand]
    private void DeleteTest(QCTestViewModel selectedTest)
    {
        if (selectedTest == null)
        {
            LoggerService.LogWarning($"DevicesTabContentView - No test selected for deletion.");
            return;
        }
        
        LoggerService.LogInfo($"Attempting to delete test: {selectedTest.TestId}");

        // The check uses the row's own date instead of querying the service, so a test dated today
        // cannot be deleted.
        if (selectedTest.TestDateTime.Date == DateTime.Today)
            ErrorPopUpService.Instance.ShowError(I18N.LocalString("CannotDeleteQcTest"));
        else
        {
            try
            {
                // The service call comes first, so a failure throws past Remove and leaves the row
                // listed.
                _qualityControlService.DeleteTest(selectedTest.TestId);
                TestViewModels.Remove(selectedTest);
                LoggerService.LogDebug($"User {selectedTest.TestId} deleted successfully.");
            }
            catch (Exception ex)
            {
                LoggerService.LogError($"Error deleting user {selectedTest.TestId}: {ex.Message}");
            }
        }
    }

    /// <summary>
    /// Command for navigating to the specified page.
    /// </summary>
    [RelayCommand]
    private static void Exit()
    {
        LoggerService.LogInfo("Quality Control Settings - Exit button clicked. Navigating to DashboardView.");
        // If the SDK object or its Properties is null, the flag counts as false and navigation
        // goes to the dashboard.
        if(MeldedexService.sdk.Meldedex?.Properties?.IsQCEnabled ?? false)
            NavigationService.Instance.GoTo("QualityControlPage");
        else
            NavigateToDashboardPage();
    }

    #endregion
}
