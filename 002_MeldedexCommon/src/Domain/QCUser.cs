using Meldedex.Common.Enums;
using LiteDB;

namespace Meldedex.Common.Domain;

/// <summary>
/// A quality control user tied to one device and stored with LiteDB.
/// </summary>
public class QCUser
{
    public QCUser(string userName)
    {
        UserName = userName;
    }
    /// <summary>
    /// LiteDB uses this property as the document key.
    /// </summary>
    [BsonId]
    public int Id { get; set; }

    public string UserName { get; set; }

    public int DeviceId { get; set; }

    public DateTime DateCreated { get; set; }

    public QualityControlUserStatus Status { get; set; }

    /// <summary>The score the user must achieve in the negative qc test</summary>
    public int? TargetTestScore { get; set; }
}
