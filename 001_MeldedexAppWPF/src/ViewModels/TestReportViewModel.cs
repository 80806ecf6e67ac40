/*
 * Collects the patient, operator and comment fields of a test report around a fixed test time and
 * score. Apart from PatientAge, which is recomputed on every read from the birth date, the fields
 * are plain properties without change notification.
 */
using Meldedex.Common.Resources.Languages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meldedex.App.WPF.ViewModels;

public class TestReportViewModel : ViewModelBase
{
    public string PatientId { get; set; }
    public string PatientName { get; set; }
    public string OperatorName { get; set; }

    public List<string> GenderOptions { get; } = new()
    {
        I18N.LocalString("Gender_Male"),
        I18N.LocalString("Gender_Female"),
        I18N.LocalString("Gender_Other")
    };

    public string PatientBirthGender { get; set; }

    public TestReportViewModel(DateTime testDateTime, TestScoreViewModel score)
    {
        Score = score;
        TestDateTime = testDateTime;

        // The gender defaults to the first localized option, the male label.
        PatientBirthGender = GenderOptions.First();
    }

    public int PatientAge
    {
        get
        {
            if (!PatientDateOfBirth.HasValue)
            {
                return 0;
            }

            var birthDate = PatientDateOfBirth.Value.Date;
            var age = DateTime.Today.Year - birthDate.Year;
            // Subtracts one year when this year's birthday is still ahead. For someone born on 15
            // June and checked on 1 March, 24 calendar years later, age is 24 at first and then
            // becomes 23.
            return birthDate > DateTime.Today.AddYears(-age) ? age - 1 : age;
        }
    }

    public DateTime? PatientDateOfBirth { get; set; }

    public DateTime TestDateTime { get; }


    public TestScoreViewModel Score { get; }

    public string Comments { get; set; }
}
