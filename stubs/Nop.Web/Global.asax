<%@ Application Inherits="Nop.Web.MvcApplication" Language="C#" %>
