<%@ WebHandler Language="C#" Class="Gblog2.gblog.gbookadmin1" %>
