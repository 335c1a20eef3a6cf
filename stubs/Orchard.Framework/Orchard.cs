// Stands in for Orchard's framework: the types and members that the module and its views call.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Xml.Linq;
using Orchard.ContentManagement.Handlers;
using Orchard.ContentManagement.MetaData.Models;
using Orchard.ContentManagement.ViewModels;
using Orchard.DisplayManagement;
using Orchard.Localization;
using Orchard.UI.Resources;

namespace Orchard {
    public interface IOrchardServices { }
    public interface ISingletonDependency { }
}

namespace Orchard.Localization {
    public delegate LocalizedString Localizer(string text, params object[] args);

    public class LocalizedString {
        public LocalizedString(string text) { Text = text; }
        public string Text { get; }
    }

    public static class NullLocalizer {
        public static Localizer Instance { get; } = (text, args) => new LocalizedString(string.Format(text, args));
    }
}

namespace Orchard.Logging {
    public interface ILogger {
        void Error(Exception exception, string message);
    }

    public class NullLogger : ILogger {
        public static ILogger Instance { get; } = new NullLogger();
        public void Error(Exception exception, string message) { }
    }
}

namespace Orchard.Themes {
    public class ThemedAttribute : Attribute { }
}

namespace Orchard.Environment.Extensions {
    public class OrchardFeatureAttribute : Attribute {
        /// <summary>
        /// The feature name is dropped here, while Orchard's attribute keeps it in a FeatureName
        /// property.
        /// </summary>
        public OrchardFeatureAttribute(string featureName) { }
    }
}

namespace Orchard.MediaLibrary.Models {
    internal class NamespaceMarker { }
}

namespace Orchard.MediaLibrary.Services {
    public interface IMediaLibraryService { }
}

namespace Orchard.FileSystems.Media {
    public interface IStorageProvider {
        bool FolderExists(string path);
        void CreateFolder(string path);
        string Combine(string path1, string path2);
        bool FileExists(string path);
        void SaveStream(string path, Stream inputStream);
        string GetPublicUrl(string path);
    }

    public class FileSystemStorageProvider : IStorageProvider {
        private readonly string _root, _publicPath;
        public FileSystemStorageProvider(string root, string publicPath) { _root = root; _publicPath = publicPath; }
        private string Map(string path) => Path.Combine(_root, path ?? "");
        public bool FolderExists(string path) => Directory.Exists(Map(path));
        public void CreateFolder(string path) => Directory.CreateDirectory(Map(path));
        public string Combine(string path1, string path2) => Path.Combine(path1 ?? "", path2);
        public bool FileExists(string path) => File.Exists(Map(path));
        public string GetPublicUrl(string path) => _publicPath + path;

        public void SaveStream(string path, Stream inputStream) {
            using (var file = File.Create(Map(path))) inputStream.CopyTo(file);
        }
    }
}

namespace Orchard.Mvc.Routes {
    public interface IRouteProvider {
        void GetRoutes(ICollection<RouteDescriptor> routes);
    }

    public class RouteDescriptor {
        public int Priority { get; set; }
        public string Name { get; set; }
        public RouteBase Route { get; set; }
    }
}

namespace Orchard.ContentManagement {
    public interface IContentManager { }

    public interface IUpdateModel {
        bool TryUpdateModel<TModel>(TModel model, string prefix, string[] includeProperties, string[] excludeProperties) where TModel : class;
        void AddModelError(string key, LocalizedString errorMessage);
    }

    public class ContentPart {
        public ContentPartDefinition PartDefinition { get; set; }
    }

    public class ContentField {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public ContentPartFieldDefinition PartFieldDefinition { get; set; }
        public FieldStorage.FieldStorage Storage { get; } = new FieldStorage.FieldStorage();
    }
}

namespace Orchard.ContentManagement.FieldStorage {
    public class FieldStorage {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public T Get<T>(string name = null) => _values.TryGetValue(name ?? "", out var value) ? (T)value : default(T);
        public void Set<T>(string name, T value) => _values[name ?? ""] = value;
        public void Set<T>(T value) => Set(null, value);
    }
}

namespace Orchard.ContentManagement.Drivers {
    public class DriverResult {
        public Func<dynamic> Build { get; set; }
    }

    public abstract class ContentFieldDriver<TField> where TField : ContentField {
        protected abstract DriverResult Display(ContentPart part, TField field, string displayType, dynamic shapeHelper);
        protected abstract DriverResult Editor(ContentPart part, TField field, dynamic shapeHelper);
        protected abstract DriverResult Editor(ContentPart part, TField field, IUpdateModel updater, dynamic shapeHelper);
        protected abstract void Importing(ContentPart part, TField field, ImportContentContext context);
        protected abstract void Exporting(ContentPart part, TField field, ExportContentContext context);
        /// <summary>
        /// The display type is fixed to "Detail" and the shape helper is a bare Shape, where
        /// Orchard passes the requested display type and its own shape factory.
        /// </summary>
        public DriverResult BuildDisplay(ContentPart part, TField field) => Display(part, field, "Detail", new Shape(null));
        public DriverResult BuildEditor(ContentPart part, TField field) => Editor(part, field, new Shape(null));
        public DriverResult UpdateEditor(ContentPart part, TField field, IUpdateModel updater) => Editor(part, field, updater, new Shape(null));
        public void Import(ContentPart part, TField field, ImportContentContext context) => Importing(part, field, context);
        public void Export(ContentPart part, TField field, ExportContentContext context) => Exporting(part, field, context);
        /// <summary>
        /// Shape type and differentiator are ignored in both overloads: the result holds only the
        /// factory, with none of the placement that Orchard's ContentShapeResult carries.
        /// </summary>
        protected DriverResult ContentShape(string shapeType, Func<dynamic> factory) => new DriverResult { Build = factory };

        protected DriverResult ContentShape(string shapeType, string differentiator, Func<dynamic, dynamic> factory) =>
            new DriverResult { Build = () => factory(new Shape(shapeType)) };
    }
}

namespace Orchard.ContentManagement.Handlers {
    public class ImportContentContext {
        private readonly XElement _data;
        public ImportContentContext(XElement data) { _data = data; }
        public string Attribute(string elementName, string attributeName) => _data.Element(elementName)?.Attribute(attributeName)?.Value;
    }

    public class ExportContentContext {
        public ExportContentContext(XElement data) { Data = data; }
        public XElement Data { get; }

        public XElement Element(string elementName) {
            if (Data.Element(elementName) == null) Data.Add(new XElement(elementName));
            return Data.Element(elementName);
        }
    }
}

namespace Orchard.ContentManagement.MetaData {
    using Orchard.ContentManagement.MetaData.Builders;

    public abstract class ContentDefinitionEditorEventsBase {
        public abstract IEnumerable<TemplateViewModel> PartFieldEditor(ContentPartFieldDefinition definition);
        public abstract IEnumerable<TemplateViewModel> PartFieldEditorUpdate(ContentPartFieldDefinitionBuilder builder, IUpdateModel updateModel);

        protected TemplateViewModel DefinitionTemplate<TModel>(TModel model) =>
            new TemplateViewModel(model, typeof(TModel).Name, "DefinitionTemplates/" + typeof(TModel).Name);
    }
}

namespace Orchard.ContentManagement.MetaData.Models {
    public class ContentPartDefinition {
        public string Name { get; set; }
    }

    public class ContentFieldDefinition {
        public string Name { get; set; }
    }

    public class ContentPartFieldDefinition {
        public ContentFieldDefinition FieldDefinition { get; set; }
        public SettingsDictionary Settings { get; } = new SettingsDictionary();
    }

    public class SettingsDictionary : Dictionary<string, string> {
        public T GetModel<T>() where T : class, new() {
            var context = new ModelBindingContext {
                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(T)),
                ModelName = typeof(T).Name,
                ValueProvider = new DictionaryValueProvider<string>(this, CultureInfo.InvariantCulture)
            };
            return (T)new DefaultModelBinder().BindModel(new ControllerContext(), context) ?? new T();
        }
    }
}

namespace Orchard.ContentManagement.MetaData.Builders {
    public class ContentPartFieldDefinitionBuilder {
        private readonly ContentPartFieldDefinition _definition;
        public ContentPartFieldDefinitionBuilder(ContentPartFieldDefinition definition) { _definition = definition; }
        public string FieldType => _definition.FieldDefinition.Name;
        public ContentPartFieldDefinitionBuilder WithSetting(string name, string value) { _definition.Settings[name] = value; return this; }
    }
}

namespace Orchard.ContentManagement.ViewModels {
    public class TemplateViewModel {
        public TemplateViewModel(object model, string prefix, string templateName) { Model = model; Prefix = prefix; TemplateName = templateName; }
        public object Model { get; }
        public string Prefix { get; }
        public string TemplateName { get; }
    }
}

namespace Orchard.DisplayManagement {
    public interface IShapeFactory { }

    // Named arguments make a shape of the called name; one argument sets that property.
    public class Shape : DynamicObject, IShapeFactory {
        public Shape(string shapeType) { ShapeType = shapeType; }
        public string ShapeType { get; }
        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public override bool TryGetMember(GetMemberBinder binder, out object result) {
            Properties.TryGetValue(binder.Name, out result);
            return true;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result) {
            var names = binder.CallInfo.ArgumentNames;
            var shape = names.Count == 0 ? this : new Shape(binder.Name);
            for (var i = 0; i < args.Length; i++) shape.Properties[names.Count == 0 ? binder.Name : names[i]] = args[i];
            result = shape;
            return true;
        }
    }
}

namespace Orchard.UI.Resources {
    public interface IResourceManifestProvider {
        void BuildManifests(ResourceManifestBuilder builder);
    }

    public class ResourceManifestBuilder {
        private readonly ResourceManifest _manifest = new ResourceManifest();
        public ResourceManifestBuilder(string basePath) { BasePath = basePath; }
        public static ResourceManifestBuilder Current { get; set; }
        public string BasePath { get; }
        public ResourceManifest Add() => _manifest;
        public string Resolve(string type, string name) => BasePath + type + "s/" + _manifest.Urls[type + ":" + name].Url;
    }

    public class ResourceManifest {
        public Dictionary<string, ResourceDefinition> Urls { get; } = new Dictionary<string, ResourceDefinition>();
        public ResourceDefinition DefineScript(string name) => Urls["Script:" + name] = new ResourceDefinition();
        public ResourceDefinition DefineStyle(string name) => Urls["Style:" + name] = new ResourceDefinition();
    }

    public class ResourceDefinition {
        public string Url { get; private set; }
        public ResourceDefinition SetUrl(string url) { Url = url; return this; }
    }

    public class ScriptRegister {
        private readonly HttpContextBase _context;
        public ScriptRegister(HttpContextBase context) { _context = context; }

        public static List<string> Required(HttpContextBase context) =>
            (List<string>)(context.Items["Scripts"] ?? (context.Items["Scripts"] = new List<string>()));

        /// <summary>
        /// Returns nothing and only appends the resolved path to a per-request list in
        /// HttpContext.Items, whereas Orchard's Require returns RequireSettings and leaves
        /// rendering to its resource manager.
        /// </summary>
        public void Require(string name) => Required(_context).Add(ResourceManifestBuilder.Current.Resolve("Script", name));
    }
}

namespace Orchard.Mvc.ViewEngines.Razor {
    public abstract class WebViewPage<TModel> : System.Web.Mvc.WebViewPage<TModel> {
        public ScriptRegister Script => new ScriptRegister(Context);
    }

    public abstract class WebViewPage : WebViewPage<dynamic> { }
}
