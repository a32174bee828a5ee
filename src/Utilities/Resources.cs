/*
 * String constants for resource lookup keys, open-file dialog filters and prompts asking for a
 * media address.
 */
namespace GradFlash.Utilities
{
    /// <summary>Resource keys of MainContent.xaml, file filters and prompt texts.</summary>
    public static class Resources
    {
        public const string StringDeleteCard = "DeleteCard";
        public const string StringCardThumbnailItemIndexConverter = "CardThumbnailItemIndexConverter";
        /// <summary>
        /// Filter text alternates label and pattern with |, and ; joins patterns, so this gives two
        /// choices: videos, then all files.
        /// </summary>
        public const string StringBrowseWMVMP4FileFilter = "Video files (*.wmv;*.mp4)|*.wmv;*.mp4|All files (*.*)|*.*";
        public const string StringBrowseImageFileFilter = "Image files (*.jpg;*.jpeg;*.png)|*.jpg;*.jpeg;*.png|All files (*.*)|*.*";
        public const string StringBrowseAllFileFilter = "All files (*.*)|*.*";
        public const string MediaURL_WMV = "Enter the address of a video (.wmv or .mp4):";
        public const string MediaURL_PNG = "Enter the address of an image (.png or .jpg):";
    }
}
