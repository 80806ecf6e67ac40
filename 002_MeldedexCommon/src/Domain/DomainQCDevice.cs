/*
 * Pairs a device id and serial number with its QC status.
 */
using Meldedex.Common.Enums;

namespace Meldedex.Common.Domain;

public class DomainQCDevice
{
    public int Id { get; set; }
    public string SerialNumber { get; set; }
    public QCStatus QCStatus { get; set; }
}
