<%@ WebService Language="C#" Class="SelfPaying.PortForm" %>
