/*
 * Builds the quality-control overview screen and handles starting a test for a user. The
 * constructor reads device status, serial number and users from the quality-control service once,
 * so these get-only properties stay fixed for the lifetime of the instance. Each user becomes a
 * QualityControlUserViewModel, and blank entries pad the list to a fixed row count. AddUser
 * collects a name in a modal dialog and hands it to StartQcTest, which runs the gating checks and
 * navigates to the negative-control test page on success.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Models;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.PopUp;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.Views;
using Meldedex.Common;
using Meldedex.Common.Constants;
using Meldedex.Common.Enums;
using Meldedex.Common.Resources.Languages;
using Meldedex.Logging;
using Meldedex.Sdk.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace Meldedex.App.WPF.ViewModels
{
    public partial class QualityControlUsersViewModel : ViewModelBase
    {
        private readonly IErrorPopUpService _errorPopUp;
        private readonly IQualityControl _qcService;
        private readonly IMeldedexSdk _meldedexSdk;
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Minimum number of rows shown; FillDefaultViewModels pads up to it but never trims a
        /// longer list.
        /// </summary>
        private const int MaxQcUsersCount = 7;

        public QualityControlUsersViewModel(IQualityControl qualityControlService, IErrorPopUpService errorPopUpService, IMeldedexSdk meldedexSdk, INavigationService navigationService)
        {
            _qcService = qualityControlService;
            _errorPopUp = errorPopUpService;
            _meldedexSdk = meldedexSdk;
            _navigationService = navigationService;
            
            // The raw status is kept in a local because it feeds both the localized text and the
            // enabled flag below.
            var deviceStatus = qualityControlService.GetDeviceStatus();
            DeviceStatus = deviceStatus.ToResourceString();
            DeviceSerialNumber = qualityControlService.GetDeviceSerialNumber();
            var qualityControlUsers = qualityControlService.GetQualityControlUsersAndTests(false);
            QualityControlUserViewModels = new List<QualityControlUserViewModel>();
            // The list must exist before this call, since the conversion step appends to it
            // directly.
            SetQualityControlUsersInViewModels(qualityControlUsers);
            IsQualityControlEnabled = deviceStatus != QCStatus.Disabled;
        }

        public bool IsQualityControlEnabled { get; } 

        public string DeviceStatus { get; } 

        public string DeviceSerialNumber { get; } 

        public List<QualityControlUserViewModel> QualityControlUserViewModels { get; }

        private void SetQualityControlUsersInViewModels(List<QualityControlUser> qualityControlUsers)
        {
            // The returned count decides how many blank rows follow, e.g. 3 real users give 4
            // blank rows for a total of 7.
            var qualityControlUsersCount = ConvertQualityControlUserToViewModel(qualityControlUsers);
            FillDefaultViewModels(qualityControlUsersCount);
        }

        private int ConvertQualityControlUserToViewModel(List<QualityControlUser> qualityControlUsers)
        {
            var qualityControlUsersCount = 0;
            foreach (var qualityControlUser in qualityControlUsers)
            {
                qualityControlUsersCount++;
                var qualityControlUserViewModel = new QualityControlUserViewModel()
                {
                    UserName = qualityControlUser.QualityControlUserName,
                    LastUserStatus = qualityControlUser.LastUserStatus?.ToResourceString(),
                    NextTestDateTime = qualityControlUser.LastTestDateTime.AddHours(Consts.QCUserTestTimeoutMinHours),
                    HasCompletedTest = qualityControlUser.LastTestDateTime != DateTime.MinValue,
                    QualityControlTestViewModels = new List<QCTestViewModel>()
                };

                // A null test collection leaves the user with an empty score list rather than
                // failing.
                if (qualityControlUser.QualityControlUserTests is not null)
                {
                    foreach (var qualityControlUserTest in qualityControlUser.QualityControlUserTests)
                    {
                        var qcTestViewModel = new QCTestViewModel()
                        {
                            Score = qualityControlUserTest.Score,
                        };
                        
                        // The null-forgiving operator is sound here because the list was created
                        // in the initializer above.
                        qualityControlUserViewModel.QualityControlTestViewModels!.Add(qcTestViewModel);
                    }
                }

                QualityControlUserViewModels.Add(qualityControlUserViewModel);
            }
            return qualityControlUsersCount;
        }

        private void FillDefaultViewModels(int usersSet)
        {
            // If usersSet is already 7 or more, the loop body never runs and no blank rows are
            // added.
            for (var i = usersSet; i < MaxQcUsersCount; i++)
            {
                var qualityControlUserViewModel = new QualityControlUserViewModel();
                QualityControlUserViewModels.Add(qualityControlUserViewModel);
            }
        }

        [RelayCommand]
        private void NavigateToSettings()
        {
            _navigationService.GoTo("QualityControlSettingsPage");
        }

        [RelayCommand]
        private void Exit()
        {
            _navigationService.GoTo("DashboardPage");
        }

		[RelayCommand]
        private void AddUser()
        {
            LoggerService.LogInfo("Add User button clicked.");

            // The device and the daily limit are checked before the dialog opens, so staff are not
            // asked for a name that cannot be tested.
            if (_meldedexSdk.Meldedex == null)
            {
                _errorPopUp.ShowError(I18N.LocalString("DeviceNotReadyYet"));
                return;
            }

            // Same limit check as StartQcTest; repeating it here avoids opening the name dialog
            // when a test could not start anyway.
            if (_qcService.MaxDailyQualityControlTestsReached())
            {
                _errorPopUp.ShowError(I18N.LocalString("MaxQCTestsReached"));
                return;
            }

            var vm = new AddUserViewModel();
            var view = new AddUserView
            {
                DataContext = vm,
                Owner = Application.Current.MainWindow
            };

            var result = view.ShowDialog();

            // ShowDialog returns a nullable bool, so only an explicit true starts a test; cancel
            // or close yields false or null.
            if (result == true)
            {
                // Calling the command method directly means the device and daily-limit checks run
                // a second time inside StartQcTest.
                StartQcTest(vm.TestUserName);
            }
        }

        [RelayCommand]
        private void StartQcTest(string userName)
        {
            LoggerService.LogInfo("User Test Details button clicked.");

            var meldedex = _meldedexSdk.Meldedex;
            // An empty string means no device condition blocks the test; any non-empty value is
            // shown and stops the start.
            var qcErrorString = string.Empty;
            // A missing device is reported first: the daily-limit check reads the connected device.
            if (meldedex == null)
            {
                _errorPopUp.ShowError(I18N.LocalString("DeviceNotReadyYet"));
                // Each failure path refreshes the current page after the error popup before
                // returning.
                _navigationService.Refresh();
                return;
            }

            if (_qcService.MaxDailyQualityControlTestsReached())
            {
                _errorPopUp.ShowError(I18N.LocalString("MaxQCTestsReached"));
                _navigationService.Refresh();
                return;
            }

            // Per-user timing check, run only after the device is present and the daily limit is
            // not reached.
            if (!_qcService.IsTimeToConductNextQualityControlTest(userName))
            {
                LoggerService.LogWarning("Next test not yet available for user: " + userName);
                _errorPopUp.ShowError(I18N.LocalString("TimeBeforeNextTestWarning"), I18N.LocalString("MoreTimeRequired"));
                _navigationService.Refresh();
                return;
            }

            // The checks run in order and only the first failure is reported.
            if (!meldedex.ReadyForTest)
            {
                qcErrorString = I18N.LocalString("DeviceNotReadyYet");
            }
            else if (meldedex.NOSensorErrorOnConnect)
            {
                qcErrorString = I18N.LocalString("NOSensorMissingOrInvalid");
            }
            else if (meldedex.Properties.SensorDaysUntilExpiration == 0)
            {
                qcErrorString = I18N.LocalString("SensorExpired");
            }
            else if (meldedex.Properties.DeviceDaysUntilExpiration == 0)
            {
                qcErrorString = I18N.LocalString("DeviceEndOfLife");
            }
            else if (meldedex.Properties.BatteryLevel < MeldedexProperties.CriticalBatteryLevel && !meldedex.Properties.IsCharging)
            {
                qcErrorString = I18N.LocalString("BatteryLevelCritical");
            }

            if (!string.IsNullOrEmpty(qcErrorString))
            {
                _errorPopUp.ShowError(qcErrorString);
                _navigationService.Refresh();
                return;
            }

            // navigate to the next page
            LoggerService.LogInfo("Navigating to NegativeControlTestView for user: " + userName);
            // The user name is stored in the shared navigation context before GoTo, so the target
            // page can read it when it loads.
            NavigationServiceContext.QCUserName = userName;
            _navigationService.GoTo("NegativeControlTestView");
        }
    }
}
