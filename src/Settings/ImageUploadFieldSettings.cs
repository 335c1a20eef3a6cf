/*
 * Holds the upload options for one image field, edited in the settings editor and stored as string
 * settings on the field definition.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrivik.ImageUploadField.Settings {
    public class ImageUploadFieldSettings {
        [Display(Name = "Initial Upload Height")]
        public int InitialUploadHeight { get; set; }

        [Display(Name = "Initial Upload Width")]
        public int InitialUploadWidth { get; set; }

        public int FixedResizeWidth { get; set; }

        public int FixedResizeHeigth { get; set; }

        [Display(Name = "Allowed Extensions")]
        public string AllowedExtentions { get; set; }

        public string Folder { get; set; }

        public string Hint { get; set; }

        public bool Required { get; set; }

        /// <summary>
        /// A new instance starts at 600 by 600 in the "Images" folder. The fixed resize sizes stay
        /// 0, Required is false, and the strings are null.
        /// </summary>
        public ImageUploadFieldSettings() {
            InitialUploadHeight = 600;
            InitialUploadWidth = 600;
            Folder = "Images";
        }

    }
}
