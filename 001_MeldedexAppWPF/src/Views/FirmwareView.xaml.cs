/*
 * Lets the user flash a firmware file onto the connected device and save the device's logs to a
 * text file. Both actions first require a connected device whose CheckDeviceBeforeTest reports
 * Idle. The update awaits FirmwareUpdater while a loading image is shown. The log download
 * subscribes to LogReceived and collects lines into a shared list behind a two-line info header. A
 * one-second timer then detects when logs stop arriving, stops the download, unsubscribes and asks
 * where to save.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Diagnostics;
using System.Windows.Threading;
using System.Globalization;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Collections.Generic;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Controls;
using Meldedex.Common.Resources.Languages;

using Microsoft.Win32;

namespace Meldedex.App.WPF.Views
{
    public partial class FirmwareView : UserControl
    {
        /// <summary>
        /// Created anew for each download; checks once per second whether log traffic has gone
        /// quiet.
        /// </summary>
        private Timer logsFinishCheckTimer;
        /// <summary>
        /// Set by OnLogReceived; because it starts at MinValue, a download that receives no log
        /// before the first tick ends at that tick.
        /// </summary>
        private DateTime lastLogReceivedTime = DateTime.MinValue;
        /// <summary>
        /// Holds the header lines and every received log line; cleared after saving, cancelling or
        /// a failed write, so the next download starts empty.
        /// </summary>
        private readonly List<string> logs = new List<string>();

        public FirmwareView()
        {
            InitializeComponent();
        }

        private async void UpdateFirmwareButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new()
            {
                Title = I18N.LocalString("SelectMeldedexFirmwareFile"),
                Filter = "Meldedex firmware file (*.sfb)|*.sfb",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
            };

            // Device checks run only after a file is chosen; cancelling the dialog does nothing.
            if (openFileDialog.ShowDialog() == true)
            {
                if (MeldedexService.sdk.Meldedex == null)
                {
                    ErrorPopUp.ShowError(I18N.LocalString("DeviceNotConnected"));
                }
                else if (MeldedexService.sdk.Meldedex.CheckDeviceBeforeTest() != Meldedex.Sdk.MeldedexState.Idle)
                {
                    ErrorPopUp.ShowError(I18N.LocalString("DeviceNotReady"));
                }
                else
                {
                    // The await below hands control back to the UI thread, so the loading image
                    // stays visible while the update runs.
                    LoadingImage.Visibility = Visibility.Visible;

                    var updater = new Device.FirmwareUpdater();
                    var res = await updater.UpdateDevice(MeldedexService.sdk.Meldedex.Device as Device.Windows.BleDevice, openFileDialog.FileName);

                    LoadingImage.Visibility = Visibility.Hidden;

                    if (res)
                    {
                        // Success is reported through the same popup, with an empty second
                        // argument.
                        ErrorPopUp.ShowError(I18N.LocalString("FirmwareHasBeenUpdated"), "");
                    }
                    else
                    {
                        ErrorPopUp.ShowError(I18N.LocalString("ErrorContactSupport"));
                    }
                }
            }
        }

        private void DownloadLogsButton_Click(object sender, RoutedEventArgs e)
        {
            if (MeldedexService.sdk.Meldedex == null)
            {
                ErrorPopUp.ShowError(I18N.LocalString("DeviceNotConnected"));
                return;
            }
            if (MeldedexService.sdk.Meldedex.CheckDeviceBeforeTest() != Meldedex.Sdk.MeldedexState.Idle)
            {
                ErrorPopUp.ShowError(I18N.LocalString("DeviceNotReady"));
                return;
            }

            LoadingImage.Visibility = Visibility.Visible;

            // The info header is built after the download has started, but it is added to the list
            // before any later lines.
            MeldedexService.sdk.Meldedex.StartDownloadLogs();
            MeldedexService.sdk.Meldedex.LogReceived += OnLogReceived;

            var serialNumber = MeldedexService.sdk.Meldedex.Properties.SerialNumber;
            var fwMajor = MeldedexService.sdk.Meldedex.Properties.FirmwareVersionMajor!;
            var fwMinor = MeldedexService.sdk.Meldedex.Properties.FirmwareVersionMinor!;
            // Major and minor are joined and parsed with the invariant culture, so '.' is the
            // decimal point; major 1 and minor 5 give 1.5, written as "1.50".
            var fwVersion = float.Parse($"{fwMajor}.{fwMinor}", CultureInfo.InvariantCulture.NumberFormat);
            var fwVersionStr = $"{fwVersion:0.00}";
            var mac = $"{MeldedexService.sdk.deviceInfo.BLEaddress:X}";
            var testTotalCnt = MeldedexService.sdk.Meldedex.Properties.TotalTestCount;
            var testTotalCntBytes = testTotalCnt == null ? null : BitConverter.GetBytes(testTotalCnt.Value);
            // Only the first two bytes are printed, each in hex without padding; on a
            // little-endian machine 300 (0x012C) gives bytes 2C and 01, so "2C1".
            var testTotalCntStr = testTotalCntBytes == null ? null : $"{testTotalCntBytes[0]:X}{testTotalCntBytes[1]:X}";
            var header = "Info from App,Device SN,FW,MAC Address,Total Test Count";
            logs.Add(header);
            var allInfo = $"XXX,{serialNumber},v{fwVersionStr},{mac},0x{testTotalCntStr}";
            logs.Add(allInfo);

            logsFinishCheckTimer = new Timer(1000) {
                Enabled = true,
                AutoReset = true,
            };
            logsFinishCheckTimer.Elapsed += (_, __) =>
            {
                // A gap of more than one second since the last log counts as the end of the
                // download.
                if (DateTime.Now.Subtract(lastLogReceivedTime) > TimeSpan.FromSeconds(1))
                {
                    logsFinishCheckTimer.Stop();

                    MeldedexService.sdk.Meldedex?.StopDownloadingLogs();

                    // Elapsed runs on a thread-pool thread, so unsubscribing, the save dialog and
                    // UI changes are sent to the UI thread.
                    Application.Current.Dispatcher.Invoke(() => {
                        if (MeldedexService.sdk.Meldedex != null)
                        {
                            MeldedexService.sdk.Meldedex.LogReceived -= OnLogReceived;
                        }

                        SaveFileDialog saveFileDialog = new()
                        {
                            Filter = "txt files (*.txt)|*.txt",
                            FilterIndex = 2,
                            RestoreDirectory = true
                        };

                        if (saveFileDialog.ShowDialog() == true)
                        {
                            try
                            {
                                File.WriteAllLines(saveFileDialog.FileName, logs);
                            }
                            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                            {
                                // A file that cannot be written is reported, and the download
                                // ends as on cancel.
                                ErrorPopUp.ShowError(ex.Message);
                                logs.Clear();
                                LoadingImage.Visibility = Visibility.Hidden;
                                return;
                            }
                            logs.Clear();

                            LoadingImage.Visibility = Visibility.Hidden;

                            // The /select switch opens Explorer on the file's folder with the
                            // saved file highlighted.
                            Process.Start("explorer.exe", "/select, \"" + saveFileDialog.FileName + "\"");
                        }
                        else
                        {
                            logs.Clear();

                            LoadingImage.Visibility = Visibility.Hidden;
                        }
                    });
                }
            };
        }

        /// <summary>
        /// Records the arrival time that the timer compares against, then appends the line for
        /// saving.
        /// </summary>
        private void OnLogReceived(object sender, Meldedex.Sdk.MeldedexEventLogReceivedArgs e)
        {
            lastLogReceivedTime = DateTime.Now;
            logs.Add(e.Log);
        }
    }
}
