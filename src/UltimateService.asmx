<%@ WebService Language="C#" Class="DaldeVan.UltimateService" %>
