namespace TorreNo
{
    using System.Collections.Generic;

    /// <summary>
    /// The update server's JSON, read with System.Text.Json under the server's own names.
    /// </summary>
    public class UpdateInfo
    {
        public string version { get; set; }
        public string downloadUrl { get; set; }
        public string sha256 { get; set; }
        public Dictionary<string, string> dependencies { get; set; }
    }
}
