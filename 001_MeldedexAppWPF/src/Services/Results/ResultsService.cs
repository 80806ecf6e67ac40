/*
 * Builds the list of past results by inner-joining all stored tests with all stored devices on the
 * device id, so each result carries its device's serial number. A test whose DeviceId matches no
 * device is left out. A test matching several devices appears once per match.
 */
namespace Meldedex.App.WPF.Services.Results;

using System.Collections.Generic;
using System.Linq;
using DataAccess;
using Models;

public class ResultsService : IResultsService
{
    private readonly IDbSelector _dbSelector;

    /// <summary>
    /// By default this is an instance built on MeldedexService.Db. The internal setter lets code in
    /// the same assembly replace it.
    /// </summary>
    public static IResultsService Instance { get; internal set; } = new ResultsService(MeldedexService.Db);

    internal ResultsService(IDbSelector dbSelector)
    {
        _dbSelector = dbSelector;
    }

    public IEnumerable<Result> GetPastResults()
    {
        var tests = _dbSelector.TestDao.FindAll();
        var devices = _dbSelector.DeviceDao.FindAll();

        var results = tests.Join(devices,
            test => test.DeviceId,
            device => device.Id,
            (test, device) =>
                new Result(test.TestType, test.DeviceType, device.DeviceSerialNumber)
                {
                    TestDateTime = test.TestDateTime,
                    Score = test.Score,
                    QCStatus = test.QCStatus
                });

        return results;
    }
}
