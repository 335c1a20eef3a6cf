/*
 * Carries one image field's data to its views, pairing the stored image location with the field's
 * upload settings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Dorrivik.ImageUploadField.Settings;

namespace Dorrivik.ImageUploadField.ViewModels {
    public class ImageUploadFieldViewModel {
        public string Name { get; set; }

        [Display(Name = "Image Url")]
        public string ImageUrl { get; set; }

        public Guid UniqueId { get; set; }

        public string FileName { get; set; }

        public string ImagePath { get; set; }

        public string ImageQueryString { get; set; }

        public bool KeepAspectRatio { get; set; }

        /// <summary>
        /// These are the field definition's settings, so the views can apply its size, folder and
        /// extension options.
        /// </summary>
        public ImageUploadFieldSettings UploadSettings { get; set; }
    }
}
