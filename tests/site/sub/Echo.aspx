<%@ Page Language="C#" %><html><body><p><%= Request.HttpMethod %> a=<%= Request.Params["a"] %> b=<%= Request.Params["b"] %></p><img src="pic.png"></body></html>
