/*
 * Holds the display state for one quality-control user: name, last status text, whether a test was
 * ever completed, the next allowed test time and the per-test scores. The four scalar properties
 * raise change notifications through SetProperty, while the test list is a plain auto-property
 * that does not. The chart command opens a modal popup that receives this view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Controls;
using Meldedex.App.WPF.Models;
using Meldedex.Logging;

namespace Meldedex.App.WPF.ViewModels
{
    public partial class QualityControlUserViewModel : ViewModelBase
    {
        private bool _hasCompletedTest;
        private string _userName;
        private string _lastUserStatus;
        private DateTime? _nextTestDateTime;

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string LastUserStatus
        {
            get => _lastUserStatus;
            set => SetProperty(ref _lastUserStatus, value);
        }

        public bool HasCompletedTest
        {
            get => _hasCompletedTest;
            set => SetProperty(ref _hasCompletedTest, value);
        }

        public DateTime? NextTestDateTime
        {
            get => _nextTestDateTime;
            set => SetProperty(ref _nextTestDateTime, value);
        }

        /// <summary>
        /// Filled by whoever builds this object; replacing or changing the list raises no change
        /// notification, so it should be complete before binding.
        /// </summary>
        public List<QCTestViewModel> QualityControlTestViewModels { get; set; }

        [RelayCommand]
        private void ShowChartDetails()
        {
            LoggerService.LogInfo("Chart hyperlink clicked.");

            // open a popup of type QCChartPopup
            var qcChartPopup = new QCChartPopup(this)
            {
                Owner = Application.Current.MainWindow,
            };
            // ShowDialog blocks until the popup closes, so the debug entry below is written only
            // after the user dismisses the chart.
            qcChartPopup.ShowDialog();
            LoggerService.LogDebug("QCChartPopup window shown.");
        }
    }
}
