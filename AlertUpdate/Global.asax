<%@ Application Inherits="AlertUpdate.MvcApplication" Language="C#" %>
