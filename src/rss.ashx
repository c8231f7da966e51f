<%@ WebHandler Language="C#" Class="RssHandler" %>
