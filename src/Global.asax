<%@ Application Language="C#" Inherits="DaldeVan.Global" %>
