/*
 * Lets the content type editor show and save the settings of fields whose type is
 * "ImageUploadField". PartFieldEditor reads the stored settings into an ImageUploadFieldSettings
 * model for the settings template. PartFieldEditorUpdate binds the posted values to a fresh model
 * and writes each property back to the field builder as a string setting. Both methods yield the
 * same template, and yield nothing for other field types.
 */
using System.Collections.Generic;
using System.Globalization;
using Orchard.ContentManagement;
using Orchard.ContentManagement.MetaData;
using Orchard.ContentManagement.MetaData.Builders;
using Orchard.ContentManagement.MetaData.Models;
using Orchard.ContentManagement.ViewModels;

namespace Dorrivik.ImageUploadField.Settings {
    public class ImageUploadFieldEditorEvents : ContentDefinitionEditorEventsBase {
        public override IEnumerable<TemplateViewModel> PartFieldEditor(ContentPartFieldDefinition definition) {
            // Fields of any other type get no template from this handler.
            if (definition.FieldDefinition.Name == "ImageUploadField") {
                var model = definition.Settings.GetModel<ImageUploadFieldSettings>();
                yield return DefinitionTemplate(model);
            }
        }
        public override IEnumerable<TemplateViewModel> PartFieldEditorUpdate(ContentPartFieldDefinitionBuilder builder, IUpdateModel updateModel) {
            if(builder.FieldType == "ImageUploadField") {
                var settings = new ImageUploadFieldSettings();
                // The form values are read under the "ImageUploadFieldSettings" prefix. If binding
                // fails, no setting is written, but the template is still returned with the partly
                // bound model so the editor can show it again.
                if (updateModel.TryUpdateModel(settings, "ImageUploadFieldSettings", null,null)) {
                    // Invariant culture keeps numbers culture-neutral, so a width of 600 is always
                    // stored as "600".
                    builder.WithSetting("ImageUploadFieldSettings.InitialUploadWidth", settings.InitialUploadWidth.ToString(CultureInfo.InvariantCulture));
                    builder.WithSetting("ImageUploadFieldSettings.InitialUploadHeight", settings.InitialUploadHeight.ToString(CultureInfo.InvariantCulture));
                    // The keys must match the property names exactly as spelled for GetModel to
                    // read them back.
                    builder.WithSetting("ImageUploadFieldSettings.FixedResizeHeigth", settings.FixedResizeHeigth.ToString(CultureInfo.InvariantCulture));
                    builder.WithSetting("ImageUploadFieldSettings.FixedResizeWidth", settings.FixedResizeWidth.ToString(CultureInfo.InvariantCulture));
                    builder.WithSetting("ImageUploadFieldSettings.Folder", settings.Folder);
                    builder.WithSetting("ImageUploadFieldSettings.AllowedExtentions", settings.AllowedExtentions);
                    builder.WithSetting("ImageUploadFieldSettings.Hint", settings.Hint);
                    // bool.ToString stores "True" or "False".
                    builder.WithSetting("ImageUploadFieldSettings.Required", settings.Required.ToString());
                }
                yield return DefinitionTemplate(settings);
            }
        }
    }
}
