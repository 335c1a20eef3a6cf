// Stands in for Orchard's web host and its editors: one part "Article" with one ImageUploadField.
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Xml.Linq;
using Dorrivik.ImageUploadField;
using Dorrivik.ImageUploadField.Controllers;
using Dorrivik.ImageUploadField.Drivers;
using Dorrivik.ImageUploadField.Fields;
using Dorrivik.ImageUploadField.Settings;
using Orchard.ContentManagement;
using Orchard.ContentManagement.Drivers;
using Orchard.ContentManagement.Handlers;
using Orchard.ContentManagement.MetaData.Builders;
using Orchard.ContentManagement.MetaData.Models;
using Orchard.ContentManagement.ViewModels;
using Orchard.DisplayManagement;
using Orchard.FileSystems.Media;
using Orchard.Localization;
using Orchard.Mvc.Routes;
using Orchard.UI.Resources;

namespace Orchard.Web {
    public class MvcApplication : HttpApplication {
        public static IStorageProvider Storage { get; private set; }

        protected void Application_Start() {
            Storage = new FileSystemStorageProvider(Server.MapPath("~/Media/Default"), "/Media/Default/");
            var routes = new List<RouteDescriptor>();
            new Routes().GetRoutes(routes);
            foreach (var route in routes.OrderByDescending(r => r.Priority)) RouteTable.Routes.Add(route.Name, route.Route);
            RouteTable.Routes.MapRoute("Content", "{action}", new { controller = "Content", action = "Index" });
            ResourceManifestBuilder.Current = new ResourceManifestBuilder("~/Modules/Dorrivik.ImageUploadField/");
            new Dorrivik.ImageUploadField.ResourceManifest().BuildManifests(ResourceManifestBuilder.Current);
            // Only HomeController is built here, by hand with null for three of its arguments,
            // where Orchard resolves controllers through its Autofac container.
            DependencyResolver.SetResolver(type => type == typeof(HomeController)
                ? new HomeController(null, Storage, new Shape(null), null, null) : null, type => new object[0]);
        }
    }

    public class ContentController : Controller, IUpdateModel {
        public static readonly ContentPart Part = new ContentPart { PartDefinition = new ContentPartDefinition { Name = "Article" } };
        private static readonly ImageUploadField Field = NewField();
        private readonly ImageUploadFieldDriver _driver = new ImageUploadFieldDriver(null, MvcApplication.Storage, null);
        private readonly ImageUploadFieldEditorEvents _events = new ImageUploadFieldEditorEvents();

        public static ImageUploadField NewField() => new ImageUploadField { Name = "Picture", DisplayName = "Picture",
            PartFieldDefinition = new ContentPartFieldDefinition { FieldDefinition = new ContentFieldDefinition { Name = "ImageUploadField" } } };

        public ActionResult Index() => Page(null, null);

        [HttpPost]
        public ActionResult Save() => Page(_driver.UpdateEditor(Part, Field, this), null);

        [HttpPost]
        public ActionResult Settings() => Page(null, _events.PartFieldEditorUpdate(new ContentPartFieldDefinitionBuilder(Field.PartFieldDefinition), this));

        [HttpPost, ValidateInput(false)]
        public ActionResult Import(string xml) {
            _driver.Import(Part, Field, new ImportContentContext(XElement.Parse(xml)));
            return Index();
        }

        // The settings first: an update stores them before the editor reads them.
        private ActionResult Page(DriverResult editor, IEnumerable<TemplateViewModel> settings) {
            var templates = (settings ?? _events.PartFieldEditor(Field.PartFieldDefinition)).ToList();
            dynamic edit = (editor ?? _driver.BuildEditor(Part, Field)).Build(), display = _driver.BuildDisplay(Part, Field).Build();
            templates.Insert(0, new TemplateViewModel(edit.Model, edit.Prefix, "EditorTemplates/" + edit.TemplateName));
            templates.Insert(1, new TemplateViewModel(display, null, display.ShapeType.Replace('_', '/')));
            var export = new ExportContentContext(new XElement("Article"));
            _driver.Export(Part, Field, export);
            ViewBag.Export = export.Data;
            return View("Index", templates.ToArray());
        }

        bool IUpdateModel.TryUpdateModel<TModel>(TModel model, string prefix, string[] includeProperties, string[] excludeProperties) =>
            TryUpdateModel(model, prefix, includeProperties, excludeProperties);

        void IUpdateModel.AddModelError(string key, LocalizedString errorMessage) => ModelState.AddModelError(key, errorMessage.Text);
    }
}
