// Stands in for Unity Cloud Diagnostics' bug reporting plug-in (Unity.Cloud.BugReporting.Plugin):
// a report is not sent but written as files into the user folder (BugReports/), and the client's
// callbacks run on the frame, when the game's UnityBugReportingUpdater is stepped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Unity.Cloud.BugReporting.Plugin
{
    public static class UnityBugReporting
    {
        public static BugReportingClient CurrentClient { get; private set; }

        public static void Configure()
        {
            CurrentClient = new BugReportingClient("local");
        }

        public static void Configure(string projectIdentifier)
        {
            CurrentClient = new BugReportingClient(projectIdentifier);
        }
    }

    public class BugReportingClient
    {
        private readonly string projectIdentifier;
        private readonly List<BugReportScreenshot> screenshots = new List<BugReportScreenshot>();
        private readonly Queue<Action> pending = new Queue<Action>();

        public BugReportingClient(string projectIdentifier)
        {
            this.projectIdentifier = projectIdentifier;
        }

        /// <summary>Takes a screenshot of at most MAXWIDTH x MAXHEIGHT (blank: nothing is drawn) for the next report.</summary>
        public void TakeScreenshot(int maximumWidth, int maximumHeight, Action<BugReportScreenshot> callback)
        {
            pending.Enqueue(() =>
            {
                var shot = new BugReportScreenshot
                {
                    Width = Math.Min(maximumWidth, Math.Max(Screen.width, 1)),
                    Height = Math.Min(maximumHeight, Math.Max(Screen.height, 1)),
                    FrameNumber = Time.frameCount,
                };
                screenshots.Add(shot);
                callback?.Invoke(shot);
            });
        }

        public void CreateBugReport(Action<BugReport> callback)
        {
            pending.Enqueue(() =>
            {
                var report = new BugReport { ProjectIdentifier = projectIdentifier };
                report.DeviceMetadata.Add(new BugReportNamedValue("Platform", Environment.OSVersion.Platform.ToString()));
                report.DeviceMetadata.Add(new BugReportNamedValue("Version", Environment.OSVersion.Version.ToString()));
                report.DeviceMetadata.Add(new BugReportNamedValue("ApplicationVersion", Application.version));
                report.DeviceMetadata.Add(new BugReportNamedValue("ProcessorCount", Environment.ProcessorCount.ToString()));
                report.Screenshots.AddRange(screenshots);
                screenshots.Clear();
                callback?.Invoke(report);
            });
        }

        /// <summary>Writes REPORT into the user folder's BugReports/ (a text file, attachments beside it).</summary>
        public void SendBugReport(BugReport report, Action<bool, BugReport> callback)
        {
            pending.Enqueue(() =>
            {
                bool ok;
                try
                {
                    Write(report);
                    ok = true;
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    ok = false;
                }
                callback?.Invoke(ok, report);
            });
        }

        private static void Write(BugReport report)
        {
            string folder = Path.Combine(UnityPlayer.UserFolder, "BugReports");
            Directory.CreateDirectory(folder);
            string stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
            var text = new StringBuilder();
            text.AppendLine("Summary: " + report.Summary);
            text.AppendLine("Project: " + report.ProjectIdentifier);
            void Section(string title, List<BugReportNamedValue> values)
            {
                text.AppendLine("[" + title + "]");
                foreach (var v in values) text.AppendLine(v.Name + ": " + v.Value);
            }
            Section("Fields", report.Fields);
            Section("Dimensions", report.Dimensions);
            Section("DeviceMetadata", report.DeviceMetadata);
            text.AppendLine("[Screenshots]");
            foreach (var s in report.Screenshots) text.AppendLine($"{s.Width}x{s.Height} (frame {s.FrameNumber}, blank)");
            text.AppendLine("[Attachments]");
            foreach (var a in report.Attachments)
            {
                string file = $"report_{stamp}_{Path.GetFileName(a.FileName)}";
                File.WriteAllBytes(Path.Combine(folder, file), a.Data ?? new byte[0]);
                text.AppendLine($"{a.Name}: {file} ({a.ContentType}, {(a.Data == null ? 0 : a.Data.Length)} bytes)");
            }
            File.WriteAllText(Path.Combine(folder, $"report_{stamp}.txt"), text.ToString());
        }

        /// <summary>Runs the callbacks waiting since the last step.</summary>
        internal void Step()
        {
            int n = pending.Count;
            for (int i = 0; i < n; i++) pending.Dequeue()();
        }
    }

    /// <summary>A one-step coroutine the game restarts each frame: each step runs the client's waiting callbacks.</summary>
    public class UnityBugReportingUpdater : IEnumerator
    {
        private bool done;

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            if (done) return false;
            done = true;
            UnityBugReporting.CurrentClient?.Step();
            return false;
        }

        public void Reset()
        {
            done = false;
        }
    }
}
