/*
 * Connects the image upload field to Orchard's display, editor and import/export steps. The field
 * keeps a storage-relative path in ImageUrl. Display and edit turn that path into a public URL
 * after collapsing double slashes and trimming the leading slash. A posted edit binds a view model
 * under a prefix built from the part and field names, applies it and then renders the editor shape
 * again. Import and export exchange only the unnamed storage value, as an "ImageUpload" attribute.
 */
using System;
using JetBrains.Annotations;
using Orchard;
using Orchard.ContentManagement;
using Orchard.ContentManagement.Drivers;
using Orchard.ContentManagement.Handlers;
using Orchard.FileSystems.Media;
using Orchard.Localization;
using Orchard.MediaLibrary.Models;
using Orchard.MediaLibrary.Services;
using Dorrivik.ImageUploadField.Fields;
using Dorrivik.ImageUploadField.Settings;
using Dorrivik.ImageUploadField.ViewModels;

namespace Dorrivik.ImageUploadField.Drivers
{
    [UsedImplicitly]
    public class ImageUploadFieldDriver : ContentFieldDriver<global::Dorrivik.ImageUploadField.Fields.ImageUploadField>
    {
        private const string TemplateName = "Fields/ImageUpload";
        private readonly IStorageProvider _storageProvider;
        private readonly IMediaLibraryService _mediaLibraryService;

        public IOrchardServices Services { get; set; }
        public ImageUploadFieldDriver(IOrchardServices services, IStorageProvider storageProvider, IMediaLibraryService mediaLibraryService)
        {
            Services = services;
            _storageProvider = storageProvider;
            _mediaLibraryService = mediaLibraryService;
            T = NullLocalizer.Instance;
        }
        
        public Localizer T { get; set; }

        /// <summary>
        /// Spaces become underscores, so part "My Part" with field "Photo" gives "My_Part.Photo".
        /// The same prefix is used for editor rendering, post binding, model errors and
        /// import/export, so these must stay in step.
        /// </summary>
        private static string GetPrefix(ContentField field, ContentPart part)
        {
            return (part.PartDefinition.Name + "." + field.Name).Replace(" ", "_");
        }

        protected override DriverResult Display(ContentPart part, global::Dorrivik.ImageUploadField.Fields.ImageUploadField field, string displayType, dynamic shapeHelper)
        {
            // "/media//a.png" becomes "/media/a.png" and then "media/a.png" before the lookup; an
            // empty ImageUrl passes null to the shape.
            string imagePath = string.IsNullOrEmpty(field.ImageUrl)
                ? null
                : _storageProvider.GetPublicUrl(field.ImageUrl.Replace("//", "/").TrimStart('/'));
            // The field name serves as the shape's name and as the image title.
            return ContentShape("Fields_ImageUpload", field.Name, s => s.Name(field.Name).ImagePath(imagePath).ImageTitle(field.Name));
        }

        protected override DriverResult Editor(ContentPart part, global::Dorrivik.ImageUploadField.Fields.ImageUploadField field, dynamic shapeHelper)
        {
            var settings = field.PartFieldDefinition.Settings.GetModel<ImageUploadFieldSettings>();
        
            var imagePath = string.IsNullOrEmpty(field.ImageUrl)
                ? null
                : _storageProvider.GetPublicUrl(field.ImageUrl.Replace("//", "/").TrimStart('/'));

            // When no UniqueId is stored, a new Guid is made on each render, because this method
            // does not write it back to the field.
            var viewModel = new ImageUploadFieldViewModel
            {
                ImageUrl = field.ImageUrl,
                FileName = field.FileName,
                ImagePath = imagePath,
                Name = field.DisplayName,
                UniqueId = field.UniqueId ?? Guid.NewGuid(),
                KeepAspectRatio = true,
                UploadSettings = settings
            };
        
            return ContentShape("Fields_ImageUpload_Edit", () => shapeHelper.EditorTemplate(
                TemplateName: TemplateName,
                Model: viewModel,
                Prefix: GetPrefix(field, part))
            );
        }

        protected override DriverResult Editor(ContentPart part, global::Dorrivik.ImageUploadField.Fields.ImageUploadField field, IUpdateModel updater, dynamic shapeHelper)
        {
            var viewModel = new ImageUploadFieldViewModel();
            // If binding under the prefix fails, the field is left unchanged and the editor is
            // simply rendered again.
            if (updater.TryUpdateModel(viewModel, GetPrefix(field, part), null, null))
            {
                var settings = field.PartFieldDefinition.Settings.GetModel<ImageUploadFieldSettings>();
            
                // A required field with no ImageUrl gets a model error and keeps its old values.
                // Otherwise both values are copied, so a non-required field can be cleared with an
                // empty ImageUrl.
                if (settings.Required && string.IsNullOrEmpty(viewModel.ImageUrl))
                {
                    updater.AddModelError(GetPrefix(field, part), T("{0} is required", field.DisplayName));
                }
                else
                {
                    field.ImageUrl = viewModel.ImageUrl;
                    field.FileName = viewModel.FileName;
                }
            }

            // Rendering goes through the display-side editor, so the returned shape reflects the
            // values just applied.
            return Editor(part, field, shapeHelper);
        }

        protected override void Importing(ContentPart part, global::Dorrivik.ImageUploadField.Fields.ImageUploadField field, ImportContentContext context)
        {
            // A missing attribute leaves the field as it is; only a present one, even an empty
            // one, overwrites the stored value.
            var importedImageUrl = context.Attribute(GetPrefix(field, part), "ImageUpload");
            if(importedImageUrl != null) {
                field.Storage.Set(null, importedImageUrl);
            }
        }

        protected override void Exporting(ContentPart part, global::Dorrivik.ImageUploadField.Fields.ImageUploadField field, ExportContentContext context)
        {
            context.Element(GetPrefix(field, part)).SetAttributeValue("ImageUpload", field.Storage.Get<String>(null));
        }
    }
}
