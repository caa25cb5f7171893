<%@ Application Inherits="ASP.global_asax" ClassName="SellezoApplication" Language="C#" %>
