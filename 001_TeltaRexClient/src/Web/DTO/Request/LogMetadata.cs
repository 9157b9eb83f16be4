/*
 * Collects device, user and log classification data for an uploaded client log and renders it as a
 * text header followed by free-form debug text.
 */
using System.Text;

namespace TeltaRex.Client.Web.DTO.Request
{
    public class LogMetadata
    {
        public string deviceName;
        public string deviceType;
        public string userId;
        public string universeVersion;
        public LogCategory logCategory;
        public UploadType uploadType;
        public InputSource inputSource;
        public string errorType;
        /// <summary>
        /// Private, so default JSON serialization leaves it out; it is output only through
        /// ToLogHeaderFormat.
        /// </summary>
        private readonly string additionalDebugData;

        public LogMetadata(string deviceName, string deviceType, string userId, string universeVersion,
            LogCategory logCategory, UploadType uploadType, string errorType, InputSource inputSource,
            string additionalDebugData)
        {
            this.deviceName = deviceName;
            this.deviceType = deviceType;
            this.userId = userId;
            this.universeVersion = universeVersion;
            this.logCategory = logCategory;
            this.uploadType = uploadType;
            this.errorType = errorType;
            this.inputSource = inputSource;
            this.additionalDebugData = additionalDebugData;
        }

        /// <summary>
        /// Writes one key=value line per field, enums by name, then a dashed separator and the
        /// debug text. A userId of u1 gives the line userId=u1, and a null string leaves nothing
        /// after the equals sign.
        /// </summary>
        public string ToLogHeaderFormat()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("deviceName=").AppendLine(deviceName);
            sb.Append("deviceType=").AppendLine(deviceType);
            sb.Append("userId=").AppendLine(userId);
            sb.Append("universeVersion=").AppendLine(universeVersion);
            sb.Append("logCategory=").AppendLine(logCategory.ToString());
            sb.Append("uploadType=").AppendLine(uploadType.ToString());
            sb.Append("inputSource=").AppendLine(inputSource.ToString());
            sb.Append("errorType=").AppendLine(errorType);
            sb.AppendLine("----------");
            sb.AppendLine(additionalDebugData);
            return sb.ToString();
        }
    }
}
