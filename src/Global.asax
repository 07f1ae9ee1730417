<%@ Application Codebehind="Global.asax.cs" Inherits="RtgsWeb.Global" Language="C#" %>
