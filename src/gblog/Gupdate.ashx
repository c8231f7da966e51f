<%@ WebHandler Language="C#" Class="Gblog2.gblog.Gupdate" %>
