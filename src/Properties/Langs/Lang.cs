/*
 * Looks up each UI string in the embedded resources, using the property's own name as the key and
 * the culture held in Culture. Every property reads the resource again on each access, so a change
 * to Culture applies from the next read of any string.
 */
using System.Globalization;
using System.Resources;

namespace RawBaker.Properties.Langs
{
    /// <summary>
    /// The UI's strings, from Lang.resx (English) and Lang.zh-Hans.resx (Simplified Chinese).
    /// App sets Culture from the saved language code at start.
    /// </summary>
    public class Lang
    {
        /// <summary>
        /// Created on first use by the ResourceManager property and kept for the rest of the run.
        /// </summary>
        private static ResourceManager _resourceManager;

        /// <summary>
        /// The base name must match the embedded resources' full name, or every lookup fails.
        /// </summary>
        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("RawBaker.Properties.Langs.Lang", typeof(Lang).Assembly));

        /// <summary>
        /// A null culture makes GetString use the thread's current UI culture; a culture with no
        /// entry of its own falls back to the neutral English resources.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each getter passes its own name as the key, so renaming a property needs a matching
        /// resource key; GetString returns null for an absent key.
        /// </summary>
        public static string LimitErrorTitle => ResourceManager.GetString("LimitErrorTitle", Culture);
        public static string LimitError => ResourceManager.GetString("LimitError", Culture);
        public static string SelectRawFiles => ResourceManager.GetString("SelectRawFiles", Culture);
        public static string SelectFolders => ResourceManager.GetString("SelectFolders", Culture);
        public static string SelectCatalog => ResourceManager.GetString("SelectCatalog", Culture);
        public static string Chinese => ResourceManager.GetString("Chinese", Culture);
        public static string DropHint => ResourceManager.GetString("DropHint", Culture);
        public static string RemoveGPS => ResourceManager.GetString("RemoveGPS", Culture);
        public static string RemoveDate => ResourceManager.GetString("RemoveDate", Culture);
        public static string RemoveArtist => ResourceManager.GetString("RemoveArtist", Culture);
        public static string FullPreview => ResourceManager.GetString("FullPreview", Culture);
        public static string CopyOriginal => ResourceManager.GetString("CopyOriginal", Culture);
        public static string RemoveOriginal => ResourceManager.GetString("RemoveOriginal", Culture);
        public static string Compression => ResourceManager.GetString("Compression", Culture);
        public static string CompressionDefault => ResourceManager.GetString("CompressionDefault", Culture);
        public static string Lossless => ResourceManager.GetString("Lossless", Culture);
        public static string Uncompressed => ResourceManager.GetString("Uncompressed", Culture);
        public static string ExtraImage => ResourceManager.GetString("ExtraImage", Culture);
        public static string NoExtraImage => ResourceManager.GetString("NoExtraImage", Culture);
        public static string OutputFolder => ResourceManager.GetString("OutputFolder", Culture);
        public static string Browse => ResourceManager.GetString("Browse", Culture);
        public static string Start => ResourceManager.GetString("Start", Culture);
        public static string Home => ResourceManager.GetString("Home", Culture);
        public static string Converting => ResourceManager.GetString("Converting", Culture);
        public static string Cancel => ResourceManager.GetString("Cancel", Culture);
        public static string Done => ResourceManager.GetString("Done", Culture);
        public static string ShowOutput => ResourceManager.GetString("ShowOutput", Culture);
        public static string Remove => ResourceManager.GetString("Remove", Culture);
        public static string FoldersAdded => ResourceManager.GetString("FoldersAdded", Culture);
        public static string ImagesAdded => ResourceManager.GetString("ImagesAdded", Culture);
    }
}
