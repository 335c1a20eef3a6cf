/*
 * Maps the URL "async-upload" to the AsyncUpload action of HomeController in this module's area,
 * which is the endpoint that posted images go to.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.Routing;
using Orchard.Environment.Extensions;
using Orchard.Mvc.Routes;

namespace Dorrivik.ImageUploadField
{
    [OrchardFeature("Dorrivik.ImageUploadField")]
    public class Routes : IRouteProvider
    {
        /// <summary>
        /// Both overloads share one descriptor list, so the route is defined in only one place.
        /// </summary>
        public void GetRoutes(ICollection<RouteDescriptor> routes)
        {
            foreach (var routeDescriptor in GetRoutes())
                routes.Add(routeDescriptor);
        }

        public IEnumerable<RouteDescriptor> GetRoutes()
        {
            return new[] {
                        new RouteDescriptor {
                        // Priority 5 lets this route be matched ahead of lower-priority routes.
                        // The area data token makes MVC look for the Home controller inside this
                        // module rather than elsewhere.
                        Priority = 5,
                        Name = "AsyncUploadRoute",
                        Route = new Route(
                             "async-upload",
                             new RouteValueDictionary {
                                {"area", "Dorrivik.ImageUploadField"},
                                {"controller", "Home"},
                                {"action", "AsyncUpload"}
                            },
                            new RouteValueDictionary(),
                            new RouteValueDictionary {
                                {"area", "Dorrivik.ImageUploadField"}
                            },
                            new MvcRouteHandler())
                    }};
        }
    }
}
