<%@ Application Inherits="Orchard.Web.MvcApplication" %>
