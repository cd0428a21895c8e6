/*
 * Produces CSV reports and desktop toast notifications from the binder's stored production data.
 * JobReportRunner polls the JobSummary collection once a second and, whenever the latest job by
 * Finish changes, writes a one-row CSV for the job it was tracking. TimeReportRunner takes a
 * window that ends at a given time today and spans a number of hours, then writes an hourly output
 * CSV and a per-job error-count CSV for the jobs finishing in it. The shared errorMessages table
 * decides which error codes appear, their text, and the column order of the error report.
 */
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SmartReports.Reports
{
    class ReportRunner
    {
        /// <summary>
        /// Returned unstarted, so the caller must call Start. LongRunning gives the loop its own
        /// thread, which it keeps until cancelled; an exception ends the loop and faults the task.
        /// </summary>
        public static Task JobReportRunner(IMongoDatabase database, Smartbinder smartbinder, string location, System.Threading.CancellationToken cancellationToken) => new Task(() =>
        {
            var collection = database.GetCollection<JobSummary>("JobSummary");
            var sortBuilder = Builders<JobSummary>.Sort;
            var sortByFinish = sortBuilder.Descending(f => f.Finish);
            // The latest job at start-up becomes the baseline, so a job already present when the
            // loop starts is reported only once another job replaces it as latest; this is null
            // when the collection is empty.
            var currentJob = collection.Find(Builders<JobSummary>.Filter.Empty).Sort(sortByFinish).FirstOrDefault();
            while (!cancellationToken.IsCancellationRequested)
            {
                // The wait comes before each query and ignores the token, so cancellation is
                // noticed only between polls, up to a second late.
                Task.Delay(TimeSpan.FromSeconds(1)).Wait();
                var job = collection.Find(Builders<JobSummary>.Filter.Empty).Sort(sortByFinish).FirstOrDefault();
                // With no baseline yet, the first job seen is adopted without writing a report.
                if (currentJob == null)
                    currentJob = job;
                else if (currentJob.JobID != job.JobID)
                {
                    smartbinder.DataStore.Log.Info("Creating report for " + job.JobID);

                    // The report is for currentJob, the job that was latest until this poll, since
                    // a different ID at the top of the Finish ordering means a newer job has taken
                    // its place; example: baseline J1, a poll returns J2, so J1's CSV is written
                    // and J2 becomes the baseline.
                    GenerateReport(currentJob, smartbinder, location);

                    currentJob = job;
                }
            }
        }, cancellationToken, TaskCreationOptions.LongRunning);

        /// <summary>
        /// Writes Job_&lt;JobID&gt;.csv into location, creating the folder first, then shows a
        /// toast that expires after an hour; FileMode.Create overwrites an earlier file for the
        /// same job ID.
        /// </summary>
        private static void GenerateReport(JobSummary job, Smartbinder smartbinder, string location)
        {
            if (!Directory.Exists(location))
                Directory.CreateDirectory(location);

            // The record is fetched again by Id through the data store, so the CSV uses its stored
            // values now rather than those read when the job became the baseline.
            var jobSummary = smartbinder.DataStore.JobSummary.All<JobSummary>().Where(s => s.Id == job.Id).FirstOrDefault();

            using (var stream = new FileStream(location + "\\Job_" + job.JobID + ".csv", FileMode.Create))
            using (var writer = new StreamWriter(stream))
            {
                writer.WriteLine("Start, Finish, Booklets Delivered, Booklets Rejected, Sheets Delivered, Sheets Rejected");
                writer.WriteLine($"{jobSummary.Start}, {jobSummary.Finish}, {jobSummary.BookletsDelivered}, {jobSummary.BookletsRejected}, {jobSummary.SheetsDelivered}, {jobSummary.SheetsRejected}");
            }

            new Microsoft.Toolkit.Uwp.Notifications.ToastContentBuilder()
                .AddText(smartbinder.DisplayName + ": " + jobSummary.JobID + " complete")
                .AddText($"Ran from {jobSummary.Start:t} to {jobSummary.Finish:t}")
                .Show(c => c.ExpirationTime = DateTimeOffset.Now.AddHours(1));
        }

        /// <summary>
        /// Runs at once on the thread pool. The window ends at time on today's date and starts
        /// hours earlier; example: time 06:00 and hours 8 give 22:00 yesterday to 06:00 today.
        /// Hourly summaries are picked by HourFrom and jobs by Finish, each including the start and
        /// excluding the end.
        /// </summary>
        public static Task TimeReportRunner(Smartbinder smartbinder, TimeSpan time, int hours) => Task.Run(() =>
        {
            // Time available now limit is:
            var finish = DateTime.Today + time;
            var start = finish - TimeSpan.FromHours(hours);

            // Select all data within that range:
            var output = smartbinder.DataStore.OutputSummary.All<OutputSummary>().Where(s => s.HourFrom >= start && s.HourFrom < finish);

            // Generate report
            var reportSettings = smartbinder.DataStore.ReportSettings.All<ReportInfo>().FirstOrDefault();

            // Materialised once because the jobs are scanned for every hourly row and again for
            // the error report.
            var jobs = smartbinder.DataStore.JobSummary.All<JobSummary>().Where(s => s.Finish >= start && s.Finish < finish).ToList();

            if (!Directory.Exists(reportSettings.TimedReportsLocation))
                Directory.CreateDirectory(reportSettings.TimedReportsLocation);

            // Both file names carry the window's end as yyyyMMddHHmm, so rerunning the same window
            // overwrites the earlier pair.
            string outputFile = $@"{reportSettings.TimedReportsLocation}\Output_" + finish.ToString("yyyyMMddHHmm") + ".csv";
            GenerateTimeReport(output, jobs, outputFile);
            GenerateJobErrorReport(smartbinder, jobs, $@"{reportSettings.TimedReportsLocation}\Errors_" + finish.ToString("yyyyMMddHHmm") + ".csv");

            new Microsoft.Toolkit.Uwp.Notifications.ToastContentBuilder()
                .AddText("Report Created for " + smartbinder.DisplayName)
                .AddText($"Covering {start:t} to {finish:t} on {start:d}")
                .AddButton("Open Report", Microsoft.Toolkit.Uwp.Notifications.ToastActivationType.Protocol, "file://" + outputFile)
                .Show(c => c.ExpirationTime = DateTimeOffset.Now.AddHours(1));
        });

        /// <summary>
        /// GenerateTimeReport writes only codes listed here, and GenerateJobErrorReport and
        /// GenerateErrorsForJob both walk this list in order, so the error report's header and data
        /// cells line up by index. Codes are printed in hex with X2, e.g. 72 as 48.
        /// </summary>
        private static readonly List<ErrorMessage> errorMessages = new List<ErrorMessage>
        {
            new ErrorMessage(72, "Vacuum Pump Overload"),
            new ErrorMessage(76, "Chip conveyor overload"),
            new ErrorMessage(80, "Sheet Jam: Infeed entry"),
            new ErrorMessage(84, "Sheet jam: Scoring unit"),
            new ErrorMessage(86, "Double Sheet"),
            new ErrorMessage(87, "Too many misfeeds"),
            new ErrorMessage(88, "Error in sheet sequence"),
            new ErrorMessage(89, "Error in sheet code"),
            new ErrorMessage(90, "Too many sheets in book"),
            new ErrorMessage(91, "Sheet jam: Alignment table"),
            new ErrorMessage(98, "Sheet jam: Collator"),
            new ErrorMessage(116, "Book Jam: Pusher"),
            new ErrorMessage(117, "Book jam: Stitcher heads"),
            new ErrorMessage(128, "Book jam: transfer"),
            new ErrorMessage(130, "Book JAM: Upper Nip"),
            new ErrorMessage(131, "Book jam: Lower Nip"),
            new ErrorMessage(134, "Book jam: delivery"),
            new ErrorMessage(136, "Bad book on delivery"),
            new ErrorMessage(138, "Chip chute blocked"),
            new ErrorMessage(144, "Double cover"),
            new ErrorMessage(151, "Cover jam"),
            new ErrorMessage(153, "Inserter 1 Autoloader is empty"),
            new ErrorMessage(165, "Too many missing covers"),
            new ErrorMessage(166, "Incorrect cover"),
            new ErrorMessage(167, "Not reading cover codes"),
            new ErrorMessage(168, "Not reading sheet codes"),
            new ErrorMessage(169, "No Glue on Sheets"),
            new ErrorMessage(170, "No Glue on Covers"),
            new ErrorMessage(171, "Sheet Codes do not match"),
            new ErrorMessage(172, "Cover did not Feed"),
            new ErrorMessage(173, "Sheet does not match Cover"),
            new ErrorMessage(174, "Too many Skewed Sheets"),
            new ErrorMessage(192, "Sheet Glue Nozzle Blocked"),
            new ErrorMessage(193, "Cover Glue Nozzle Blocked"),
            new ErrorMessage(208, "Insert 1: Too many mis-feeds"),
            new ErrorMessage(209, "Insert 1: Double"),
            new ErrorMessage(210, "Insert 1: Jam"),
            new ErrorMessage(211, "Insert 1: Cannot read code"),
            new ErrorMessage(212, "Insert 1: Does not match sheet"),
            new ErrorMessage(216, "Insert 2: Too many misfeeds"),
            new ErrorMessage(217, "Insert 2: Double"),
            new ErrorMessage(218, "Insert 2: Jam"),
            new ErrorMessage(219, "Insert 2: Cannot read code"),
            new ErrorMessage(220, "Insert 2: Does not match sheet"),
            new ErrorMessage(224, "Post Device Stopped"),
            new ErrorMessage(225, "Check Device Stopped"),
            new ErrorMessage(227, "Cannot Read Pack Numbers")
        };

        /// <summary>
        /// Writes one row per hourly summary, running the output query as the foreach enumerates
        /// it. Each row holds the hour's counts with running minutes to two decimals, the IDs of
        /// jobs that finished in that hour joined by "|" in start order, and the hour's known
        /// errors.
        /// </summary>
        private static void GenerateTimeReport(IQueryable<OutputSummary> output, IEnumerable<JobSummary> allJobs, string filepath)
        {
            using (var stream = new FileStream(filepath, FileMode.Create))
            using (var writer = new StreamWriter(stream))
            {
                writer.WriteLine("Hour, Running Minutes, Booklets Delivered, Booklets Rejected, Sheets Delivered, Sheets Rejected, Jobs, Errors");

                foreach (var hour in output)
                {
                    var currentRow = new StringBuilder();
                    var finish = hour.HourFrom + TimeSpan.FromHours(1);

                    currentRow.Append($"{hour.HourFrom}, {hour.RunningMinutes.TotalMinutes:N2}, {hour.BookletsDelivered}, {hour.BookletsRejected}, {hour.SheetsDelivered}, {hour.SheetsRejected},");

                    // A job belongs to the hour its Finish falls in, from HourFrom inclusive to an
                    // hour later exclusive; example: hour 10:00 takes a job finishing at 10:59 but
                    // not one finishing at 11:00.
                    var jobs = allJobs.Where(j => j.Finish >= hour.HourFrom && j.Finish < finish).OrderBy(j => j.Start).ToArray();

                    for (var i = 0; i < jobs.Length; i++)
                    {
                        currentRow.Append(jobs[i].JobID);

                        if (i < jobs.Length - 1)
                            currentRow.Append("|");
                    }

                    currentRow.Append(", ");

                    // A null Errors list ends the row after an empty errors column.
                    if (hour.Errors == null)
                    {
                        writer.WriteLine(currentRow.ToString());
                        continue;
                    }

                    // Row length once the fixed columns are in, so any growth past it means an
                    // error has already been written.
                    var errorsStart = currentRow.Length;
                    for (var i = 0; i < hour.Errors.Count; i++)
                    {
                        var error = hour.Errors[i];

                        // Code 0 and unknown codes are skipped. The "|" separator goes between the
                        // errors written.
                        if (error.Error > 0)
                        {
                            var errorText = errorMessages.Find(e => e.Number == error.Error);

                            if (errorText != null)
                            {
                                if (currentRow.Length > errorsStart)
                                    currentRow.Append("|");
                                // Example: an hour with code 72 counted 3 and code 86 counted 1
                                // gives "48 Vacuum Pump Overload (3)|56 Double Sheet (1)".
                                currentRow.Append($"{error.Error:X2} {errorText.ErrorText} ({error.Count})");
                            }
                        }
                    }

                    writer.WriteLine(currentRow.ToString());
                }
            }
        }


        /// <summary>
        /// Header lists every table code with its text; then each job, in start order, gets its ID
        /// followed by the counts from GenerateErrorsForJob.
        /// </summary>
        private static void GenerateJobErrorReport(Smartbinder smartbinder, IEnumerable<JobSummary> jobs, string filepath)
        {
            var row = new StringBuilder();

            row.Append("Job,");

            for (var i = 0; i < errorMessages.Count; i++)
            {
                // Each header cell starts with a space, e.g. " 48 Vacuum Pump Overload", and no
                // comma follows the last one.
                row.Append($" {errorMessages[i].Number:X2} {errorMessages[i].ErrorText}");

                if (i < errorMessages.Count - 1)
                    row.Append(",");
            }

            using (var stream = new FileStream(filepath, FileMode.Create))
            using (var writer = new StreamWriter(stream))
            {
                writer.WriteLine(row.ToString());

                foreach (var job in jobs.OrderBy(j => j.Start))
                {
                    writer.WriteLine(job.JobID + "," + GenerateErrorsForJob(smartbinder, job.Start, job.Finish));
                }
            }
        }
        /// <summary>
        /// Counts error log records per code between start and finish, both inclusive, and returns
        /// them as comma-separated cells in errorMessages order.
        /// </summary>
        private static string GenerateErrorsForJob(Smartbinder smartbinder, DateTime start, DateTime finish)
        {
            var errors = new StringBuilder();

            // Only ErrorRecord entries with a positive Major count; they are pulled into memory
            // before grouping, and each group becomes an (error, count) tuple.
            var errorGroup = smartbinder.DataStore.LogRecords.All<DatabaseRecord>().OfType<ErrorRecord>().Where(r => r.Time >= start && r.Time <= finish).Where(r => r.Major > 0).ToList().
                GroupBy(r => r.Major, r => r.Major, (error, r) => (error, count: r.Count())).OrderBy(t => t.error).ToList();

            for (var i = 0; i < errorMessages.Count; i++)
            {
                var errorMessage = errorMessages[i];
                // Find returns a default (0, 0) tuple when no group matches, and since Major 0 was
                // filtered out a real group never has error 0, so the test below leaves the cell
                // empty for codes with no records. Example: Major 72 twice and 86 once give
                // "2,,,,1" followed by empty cells for the remaining codes.
                var errorFound = errorGroup.Find(t => t.error == errorMessage.Number);
                if (errorFound.error != 0 || errorFound.count != 0)
                    errors.Append(errorFound.count);
                if (i < errorMessages.Count - 1)
                    errors.Append(",");
            }

            return errors.ToString();
        }
    }
}
