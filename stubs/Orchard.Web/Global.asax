<%-- Stands in for Orchard's web host. --%>
<%@ Application Inherits="Orchard.Web.MvcApplication" %>
