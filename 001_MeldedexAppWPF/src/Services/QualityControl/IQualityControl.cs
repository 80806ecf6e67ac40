using Meldedex.App.WPF.Models;
using Meldedex.Common.Enums;
using Meldedex.Sdk;

namespace Meldedex.App.WPF.Services.QualityControl;
/// <summary>
/// Users are fetched by name and checked by name, so QC user names are expected to be unique;
/// IsQCUserDuplicate exists to check this.
/// </summary>
public interface IQualityControl
{
    /// <summary>
    /// This is the only asynchronous member, so callers must await it to get the result.
    /// </summary>
    Task<bool> ToggleQCStatus(bool enableQc);
    int GetHoursToExpiry();

    List<Common.Domain.DomainQCDevice> GetQualityControlDevices();

    /// <summary>
    /// Get Quallity Control Users and Tests from the database
    /// </summary>
    /// <param name="includeNegativeTests">Whether or not to include negative tests i.e. if a user failed a test</param>
    /// <returns>List of users with their LastTestConductedUTC</returns>
    List<QualityControlUser> GetQualityControlUsersAndTests(bool includeNegativeTests = false);

    /// <summary>
    /// Checks if a QC User name is already used outside of a set number of ids
    /// </summary>
    /// <param name="qcUserName">Username to check in the database</param>
    /// <returns>If the name is in the database</returns>
    bool IsQCUserDuplicate(string qcUserName);

    /// <summary>
    /// Saves a quality control test to the db
    /// </summary>
    /// <param name="qcUserName">Name of the user that tested</param>
    /// <param name="score">QC score of the test</param>
    /// <param name="testType">QC test type</param>
    /// <returns>The ID of the new test in the database</returns>
    int SaveQualityControlTest(string qcUserName, int score, QualityControlTestType testType);

    int CreateQualityControlUser(string userName);

    /// <summary>
    /// A new username should pass IsQCUserDuplicate first, because other members look users up by
    /// name.
    /// </summary>
    bool UpdateQualityControlUserUsername(int id, string username);

    bool IsTimeToConductNextQualityControlTest(string userName);

    QCStatus GetDeviceStatus();

    string GetDeviceSerialNumber();

    bool IsCurrentDevice(int deviceId);

    bool DeleteDevice(int deviceId);

    bool DeleteUser(int userId);

    bool DeleteTest(int testId);
    /// <summary>
    /// Use the download user tests info event to retrive the users and 
    /// check if the cast matches 2 users consecutive and are not qualified
    /// </summary>
    /// <returns> true if the users are consucutive and not qualified, false otherwise</returns>
    bool HaveTwoQualifiedUsersConsecutivelyFailed();

    /// <summary>
    /// Get the QCUser attributes from the database filtererd by qcUserName and make a Qcuser object.
    /// Return that same object
    /// </summary>
    /// <param name="qcUserName">QC user name</param>
    /// <returns>Object containing all the QC attributes from the database</returns>
    Common.Domain.QCUser GetQCUserByName(string qcUserName);

    /// <summary>
    /// Get the QCUsertest attributes from the database and make QCUserTest objects.
    /// </summary>
    /// <returns>Object containing all the QC attributes from the database</returns>
    List<Common.Domain.QCUserTest> GetQualityControlTests();

    /// <summary>
    /// Method that is used to see when is the next time a QC
    /// test needs to take place or if one needs to take place now
    /// </summary>
    /// <returns>Boolean if MaxDailyQualityControlTestsReached</returns>
    bool MaxDailyQualityControlTestsReached();
}
