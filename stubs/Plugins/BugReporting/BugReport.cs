// Stands in for Unity Cloud Diagnostics' bug reporting (Unity.Cloud.BugReporting): the report and
// its parts.
using System.Collections.Generic;

namespace Unity.Cloud.BugReporting
{
    public class BugReportNamedValue
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public BugReportNamedValue() { }

        public BugReportNamedValue(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    public class BugReportAttachment
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] Data { get; set; }

        public BugReportAttachment() { }

        public BugReportAttachment(string name, string fileName, string contentType, byte[] data)
        {
            Name = name;
            FileName = fileName;
            ContentType = contentType;
            Data = data;
        }
    }

    /// <summary>A screenshot of the screen: the stand-in draws nothing, so it holds only its size.</summary>
    public class BugReportScreenshot
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int FrameNumber { get; set; }
    }

    public class BugReport
    {
        public string ProjectIdentifier { get; set; }
        public string Summary { get; set; }
        public List<BugReportNamedValue> DeviceMetadata { get; set; } = new List<BugReportNamedValue>();
        public List<BugReportNamedValue> Dimensions { get; set; } = new List<BugReportNamedValue>();
        public List<BugReportNamedValue> Fields { get; set; } = new List<BugReportNamedValue>();
        public List<BugReportAttachment> Attachments { get; set; } = new List<BugReportAttachment>();
        public List<BugReportScreenshot> Screenshots { get; set; } = new List<BugReportScreenshot>();
    }
}
