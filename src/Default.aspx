<%@ Page Language="C#" Inherits="Ixlevia.Pagination.ContentPage" %>
