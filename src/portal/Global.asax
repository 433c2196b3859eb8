<%@ Application Codebehind="Global.asax.cs" Inherits="fentera.portal.Global" Language="C#" %>
