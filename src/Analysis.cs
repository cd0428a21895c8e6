using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SmartReports
{
  public class Analysis
  {
    private SmartDataStore _dataStore;

    private TimeSpan _analysisPeriod = new TimeSpan(1, 0, 0);

    public Analysis(SmartDataStore dataStore)
    {
      _dataStore = dataStore;
    }

    public async Task Analyse(CancellationToken Token)
    {
      do
      {
        try
        {
          await AnalyseByPeriodAsync(Token);
        }
        catch (Exception e)
        {
          // Failures are logged and retried on the next pass, 5 seconds later.
          _dataStore.Log.Warn("Analysis failure", e);
        }
        // Checked only after a whole pass, so cancellation waits for the current pass to finish.
        if (Token.IsCancellationRequested)
          break;
        await Task.Delay(5000);
      }
      while (true);
    }

    /// <summary>
    /// Analyse the database
    /// </summary>
    /// <param name="Token">Cancels the analysis after the current period</param>
    public async Task AnalyseByPeriodAsync(CancellationToken Token)
    {
      // Code to only analyse the last hour - need to read the stored value
      var Information = _dataStore.Information.All<SmartBinderInfo>().FirstOrDefault();
      // Waits until an information document exists, or until cancellation is requested.
      while (Information == null)
      {
        if (Token.IsCancellationRequested)
          return;
        System.Threading.Thread.Sleep(500);
        Information = _dataStore.Information.All<SmartBinderInfo>().FirstOrDefault();
      }
      // Loops hour by hour until no log data lies past the current period or cancellation is
      // requested.
      do
      {
        var start = Information.CurrentAnalysisPeriodStartsAt;
        var finish = start.Add(_analysisPeriod);

        var newestRecord = _dataStore.ProcessedLogfiles.All<LogFileRecord>().OrderByDescending(doc => doc.LastRecord).FirstOrDefault();
        // If we do not have an records we are finished - this is OK, probably at startup
        if (newestRecord == null)
          break;
        var newFrom = newestRecord.LastRecord;
        // that is last record in all the log files we have processed, that is whatever our log watcher has read.
        var allRecords = _dataStore.LogRecords.All<DatabaseRecord>().Where(doc => doc.Time >= start && doc.Time < finish);

        await AnalyseOutputForPeriodAsync(allRecords, Information.CurrentAnalysisPeriodStartsAt);
        await AnalyseJobsForPeriodAsync(allRecords, Information.CurrentAnalysisPeriodStartsAt);
        var stillRunning = await AnalyseRunsForPeriodAsync(allRecords, Information.CurrentAnalysisPeriodStartsAt, newFrom, Information.RunningAtStartOfPeriod);
        await AnalyseErrorsForPeriodAsync(allRecords, start);
        await AnalyseReprintsForPeriodAsync(allRecords, start);
        AnalyseRunsForPeriod(allRecords);
        // Find out what the earliest time stamp past this hour is in the database, if there is one
        var earliestFound = _dataStore.LogRecords.All<DatabaseRecord>()
          .Where(Doc => Doc.Time >= finish)
          .OrderBy(doc => doc.Time)
          .Select(doc => doc.Time)
          .FirstOrDefault();
        // FirstOrDefault on DateTime gives MinValue when no record lies past this hour. In that
        // case the hour is left open and analysed again on the next pass.
        var noRecords = earliestFound == DateTime.MinValue;
        if (!noRecords)
        {
          // If the hour is not complete
          if (earliestFound - finish > new TimeSpan(1, 0, 0))
          {
            // If its more than 24 hours latest - it might be fake records
            if (earliestFound - finish >= new TimeSpan(24, 0, 0))
              // so dont consider the machine to be running
              stillRunning = false;
            // Hop on to the hour of that record
            finish = earliestFound.Date.AddHours(earliestFound.Hour);
          }
          // For the new Information
          Information.CurrentAnalysisPeriodStartsAt = finish;
          Information.RunningAtStartOfPeriod = stillRunning;
          // The new period start is only saved after every summary for this hour has been written.
          // A failure before this point repeats the same hour.
          await _dataStore.Information.FindOneAndReplaceAsync(doc => doc.Id == Information.Id, Information);
        }
        else
          break;
      }
      while (!Token.IsCancellationRequested);
    }

    private async Task AnalyseOutputForPeriodAsync(IQueryable allRecords, DateTime start)
    {
      var Deliveries = allRecords.OfType<DeliveryRecord>().ToList();
      if (Deliveries.Count > 0)
      {
        try
        {
          // The hour's summary document is shared by output, running time and errors. Each one
          // finds it by HourFrom and replaces only its own fields.
          var SummaryThisPeriod = _dataStore.OutputSummary.All<OutputSummary>().FirstOrDefault(Doc => Doc.HourFrom == start);
          if (SummaryThisPeriod == null)
          {
            SummaryThisPeriod = new OutputSummary()
            {
              HourFrom = start,
              BookletsDelivered = Deliveries.Where(doc => IsDelivered(doc.Status)).Count(),
              BookletsRejected = Deliveries.Where(doc => IsRejected(doc.Status)).Count(),
              SheetsDelivered = Deliveries.Where(doc => IsDelivered(doc.Status)).Sum(doc => doc.Sheets),
              SheetsRejected = Deliveries.Where(doc => IsRejected(doc.Status)).Sum(doc => doc.Sheets)
            };
            await _dataStore.OutputSummary.AddAsync(SummaryThisPeriod);
          }
          else
          {
            SummaryThisPeriod.BookletsDelivered = Deliveries.Where(doc => IsDelivered(doc.Status)).Count();
            SummaryThisPeriod.BookletsRejected = Deliveries.Where(doc => IsRejected(doc.Status)).Count();
            SummaryThisPeriod.SheetsDelivered = Deliveries.Where(doc => IsDelivered(doc.Status)).Sum(doc => doc.Sheets);
            SummaryThisPeriod.SheetsRejected = Deliveries.Where(doc => IsRejected(doc.Status)).Sum(doc => doc.Sheets);
            await _dataStore.OutputSummary.FindOneAndReplaceAsync(Doc => Doc.Id == SummaryThisPeriod.Id, SummaryThisPeriod);
          }
        }
        catch (Exception e)
        {
          _dataStore.Log.Error("Exception", e);
          throw;
        }
      }
    }

    /// <summary>
    /// Returns whether the machine is still running at the end of the hour. The caller stores this
    /// as RunningAtStartOfPeriod, so the next hour's run time depends on it.
    /// </summary>
    private async Task<bool> AnalyseRunsForPeriodAsync(IQueryable allRecords, DateTime start, DateTime newestRecord, bool AlreadyRunning)
    {
      bool RunningAtEndofPeriod = false;
      TimeSpan RunningMinutes;
      var Runs = allRecords.OfType<RunRecord>().ToList();
      // With no run-state changes in the hour, the state carried in from the previous hour decides
      // everything. If the machine was stopped, nothing is written for running time.
      if (Runs.Count == 0)
      {
        if (AlreadyRunning)
        {
          // If the log goes past the end of the hour, the whole hour counts as running. Otherwise
          // only the time up to the newest record counts.
          if (newestRecord > start.AddHours(1))
          {
            RunningMinutes = new TimeSpan(1, 0, 0);
            RunningAtEndofPeriod = true;
          }
          else
          {
            RunningMinutes = newestRecord - start;
            RunningAtEndofPeriod = false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        RunningMinutes = RunTimeThisPeriod(start, newestRecord, Runs, out RunningAtEndofPeriod);
      }

      try
      {
        var SummaryThisPeriod = _dataStore.OutputSummary.All<OutputSummary>().FirstOrDefault(Doc => Doc.HourFrom == start);
        if (SummaryThisPeriod == null)
          await _dataStore.OutputSummary.AddAsync(new OutputSummary() { HourFrom = start, RunningMinutes = RunningMinutes });
        else
        {
          SummaryThisPeriod.RunningMinutes = RunningMinutes;
          await _dataStore.OutputSummary.FindOneAndReplaceAsync(Doc => Doc.Id == SummaryThisPeriod.Id, SummaryThisPeriod);
        }
      }
      catch (Exception e)
      {
        _dataStore.Log.Error("Exception", e);
        throw;
      }
      return RunningAtEndofPeriod;
    }

    /// <summary>
    /// Counts running time from the run-state changes alone. A stop with no earlier change in the
    /// list is treated as running since the period start. For example, with start 10:00, a stop at
    /// 10:20 and a start at 10:30, and the newest record at 12:00, the total is 20 + 30 = 50
    /// minutes and the machine is reported running at the end.
    /// </summary>
    private TimeSpan RunTimeThisPeriod(DateTime start, DateTime newestRecord, List<RunRecord> Runs, out bool RunningAtEndofPeriod)
    {
      RunRecord ChangeRunning = null;
      TimeSpan RunningMinutes = new TimeSpan(0);

      /* We need to work out how much running time there is in this analysis period
       We only have the record of "changes" in the Run State. We know the initial State at the start of the
      period and from that state we know the mount of running and of not running  
      */

      // Initialise start time with the state at the start of the Analysis period

      foreach (var Record in Runs)
      {
        // not running
        if (Record.Run == 0)
        {
          // Are we at startup?
          if (ChangeRunning == null)
            ChangeRunning = new RunRecord() { Time = start, Run = 1 };

          RunningMinutes = RunningMinutes + (Record.Time - ChangeRunning.Time);
        }
        // hold the record for the next one
        ChangeRunning = Record;
      }
      RunningAtEndofPeriod = false;
      // The last one was running so we add on whatis left of the analysis period or until now, whichever is less.
      if (ChangeRunning.Run == 1)
      {
        // The trailing run is capped at the end of the hour, or at the newest logged record when
        // the log has not yet reached the end of the hour.
        if (newestRecord >= start.Add(_analysisPeriod))
        {
          RunningMinutes = RunningMinutes + (start.Add(_analysisPeriod) - ChangeRunning.Time);
          // that was still running
          RunningAtEndofPeriod = true;
        }
        else
        {
          RunningMinutes = RunningMinutes + (newestRecord - ChangeRunning.Time);
        }
      }
      return RunningMinutes;
    }


    private async Task AnalyseJobsForPeriodAsync(IQueryable allRecords, DateTime start)
    {
      DateTime analysisStart;
      // The newest job by Id is resumed, and only deliveries after its Finish are counted, as the
      // one at its Finish already is.
      var currentJob = _dataStore.JobSummary.All<JobSummary>().OrderByDescending(doc => doc.Id).FirstOrDefault();
      if (currentJob == null)
        analysisStart = start;
      else
        analysisStart = currentJob.Finish;
      // find all the deliveries in time order with data from "Analysis Start"
      var Deliveries = allRecords.OfType<DeliveryRecord>().Where(doc => doc.Time >= analysisStart && doc.Sheets != 0 && ((doc.Status & 3327) != 0));
      if (currentJob != null)
        Deliveries = Deliveries.Where(doc => doc.Time > analysisStart);
      var DeliveryRecords = Deliveries.ToList();
      if (DeliveryRecords.Count > 0)
      {
        foreach (var delivery in DeliveryRecords)
        {

          // There is an ISSUE in that newer versions of the Manager write the JobId and the Integrity integer as recored in the log file
          // so we need to account for that yuk, the job id length is always 24 byte aligned hex and 
          if (currentJob == null || (currentJob.JobID != delivery.JobID && delivery.JobID != null && ((delivery.Integrity & 15) == 0) && IsDelivered(delivery.Status)))
          {
            if (currentJob != null)
              await UpdateCurrentJob(currentJob);
            currentJob = new JobSummary() { Start = delivery.Time, JobID = delivery.JobID };
            await _dataStore.JobSummary.AddAsync(currentJob);
          }
          // Update booklets delivered  - rejected will never be 
          if (IsDelivered(delivery.Status))
          {
            currentJob.BookletsDelivered++;
            currentJob.SheetsDelivered += delivery.Sheets;
          }
          else
          {
            currentJob.BookletsRejected++;
            currentJob.SheetsRejected += delivery.Sheets;
          }
          currentJob.Finish = delivery.Time;
        }
        await UpdateCurrentJob(currentJob);
      }
    }

    private async Task UpdateCurrentJob(JobSummary currentJob)
    {
      try
      {
        await _dataStore.JobSummary.FindOneAndReplaceAsync(doc => doc.Id == currentJob.Id, currentJob);
      }
      catch (Exception e)
      {
        _dataStore.Log.Error("Exception", e);
      }
    }

    private async Task AnalyseReprintsForPeriodAsync(IQueryable allRecords, DateTime start)
    {
      List<Reprint> Reprints = new List<Reprint>();
      DateTime analysisStart;
      var latestReprint = _dataStore.ReprintList.All<Reprint>().OrderByDescending(doc => doc.Id).FirstOrDefault();
      if (latestReprint == null)
        analysisStart = start;
      else
        analysisStart = latestReprint.Time;

      // find all the deliveries in time order with data from "Analysis Start"
      var DeliveryRecords = allRecords.OfType<DeliveryRecord>().Where(doc => doc.Time > analysisStart && ((doc.Status & (1 << 19)) != 0)).ToList();
      if (DeliveryRecords.Count > 0)
      {
        foreach (var delivery in DeliveryRecords)
        {
          // Could have more than one reprint in a delivery record
          if (delivery.BookId != null)
            foreach (var ReprintID in delivery.BookId)
            {
              // A reprint record based on the time and the job id, for each reject in a single delivery record.
              Reprints.Add(new Reprint() { Time = delivery.Time, IBISID = delivery.IBISId, JobId = delivery.JobID, BookletId = ReprintID, IntegrityFlags = delivery.Integrity });
            }
        }
        await UpdateReprintList(Reprints);
      }
    }

    private async Task UpdateReprintList(List<Reprint> Reprints)
    {
      try
      {
        await _dataStore.ReprintList.AddAsync(Reprints);
      }
      catch (Exception e)
      {
        _dataStore.Log.Error("Exception", e);
      }
    }


    private async Task AnalyseErrorsForPeriodAsync(IQueryable allRecords, DateTime start)
    {
      var errorRecords = allRecords.OfType<ErrorRecord>().ToList();
      if (errorRecords.Count > 0)
      {
        var Errors = errorRecords.GroupBy(doc => doc.Major).Select(doc => new OutputSummary.ErrorInstance() { Error = doc.Key, Count = doc.Count() }).ToList();
        try
        {
          var SummaryThisPeriod = _dataStore.OutputSummary.All<OutputSummary>().FirstOrDefault(Doc => Doc.HourFrom == start);
          if (SummaryThisPeriod == null)
            await _dataStore.OutputSummary.AddAsync(new OutputSummary() { HourFrom = start, Errors = Errors });
          else
          {
            SummaryThisPeriod.Errors = Errors;
            await _dataStore.OutputSummary.FindOneAndReplaceAsync(Doc => Doc.Id == SummaryThisPeriod.Id, SummaryThisPeriod);
          }
        }
        catch (Exception e)
        {
          _dataStore.Log.Error("Exception", e);
          throw;
        }
      }
    }

    private void AnalyseRunsForPeriod(IQueryable allRecords)
    {
      // Sorted in memory because Finish may be null. A run with no Finish is still open and is
      // continued from its Start.
      var latest = _dataStore.RunSummaries.All<RunSummary>().AsEnumerable().OrderBy(doc => doc.Start).LastOrDefault();
      var from = latest != null ? (latest.Finish == null ? latest.Start : latest.Finish) : DateTime.MinValue;
      var Runs = allRecords.OfType<RunRecord>().Where(doc => doc.Time > from).ToList();
      // If the last run has already completed we start with a new one
      if (latest != null && latest.Finish != null)
        latest = null;
      foreach (var Run in Runs)
      {
        //start run
        if (latest == null && Run.Run == 1)
        {
          latest = new RunSummary() { Start = Run.Time, Finish = null, Duration = null, Error = -1 };
          // The insert is waited for, so latest.Id is set when the run is later replaced.
          _dataStore.RunSummaries.AddAsync(latest).Wait();
          Console.WriteLine($"Run starting at {latest.Start}");
        }
        else if (latest != null && Run.Run == 0)
        {
          latest.Finish = Run.Time;
          latest.Duration = (Run.Time - latest.Start).TotalSeconds;

          // Only the first error inside the run is recorded. Error stays -1 when there is none.
          var error = _dataStore.LogRecords.All<DatabaseRecord>().OfType<ErrorRecord>().Where(doc => doc.Time >= latest.Start && doc.Time <= latest.Finish).FirstOrDefault();
          if (error != null)
            latest.Error = error.Major;

          var sheets = _dataStore.LogRecords.All<DatabaseRecord>().OfType<SheetRecord>().Where(doc => doc.Time >= latest.Start && doc.Time <= latest.Finish).Count();
          var books = _dataStore.LogRecords.All<DatabaseRecord>().OfType<DeliveryRecord>().Where(doc => doc.Time >= latest.Start && doc.Time <= latest.Finish).Count();
          latest.Sheets = sheets;
          latest.Books = books;

          Console.WriteLine($"Complete Run from {latest.Start} to {latest.Finish} lasting {latest.Duration} with {latest.Error} error.");

          _dataStore.RunSummaries.FindOneAndReplaceAsync(doc => doc.Id == latest.Id, latest).Wait();
          latest = null;
        }
        else
        {
          // A start while a run is open, or a stop with no open run, falls through here.
          Console.WriteLine($"There is a missing run record");
        }
      }
    }

    bool BitIsSet(int value, int bit)
    {
      return (value & 1 << bit) != 0;
    }

    bool IsDelivered(int value)
    {
      // was previously just testing bit 19
      return ((value & 3327) == 3327);
    }

    bool IsRejected(int value)
    {
      // Rejected means bit 19 is set and at least one of the low eight bits is set.
      return (((value & 255) != 0) && BitIsSet(value, 19));
    }
  }
}
