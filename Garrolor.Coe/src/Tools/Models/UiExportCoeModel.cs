using Newtonsoft.Json;

namespace Garrolor.Coe.Tools.Models
{
    /// <summary>
    /// The export options the user chose, kept between sessions as JSON in the user settings.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class UiExportCoeModel
    {
        [JsonProperty]
        public bool ExportNativePiping { get; set; }

        [JsonProperty]
        public bool ExportNativeStructural { get; set; }

        [JsonProperty]
        public bool ExportNativeArchitectural { get; set; }

        /// <summary>
        /// Index into the controller's detail levels: 0 coarse, 1 medium, 2 fine.
        /// </summary>
        [JsonProperty]
        public int DetailLevelIndex { get; set; }

        /// <summary>
        /// An empty or unreadable text gives the defaults.
        /// </summary>
        public static UiExportCoeModel LoadJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new UiExportCoeModel();
            }
            try
            {
                return JsonConvert.DeserializeObject<UiExportCoeModel>(json) ?? new UiExportCoeModel();
            }
            catch (JsonException)
            {
                return new UiExportCoeModel();
            }
        }

        public string GetJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
