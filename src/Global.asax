<%@ Application Language="C#" Inherits="Ixlevia.Pagination.Global" %>
