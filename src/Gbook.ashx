<%@ WebHandler Language="C#" Class="Gblog2.Gbook" %>
