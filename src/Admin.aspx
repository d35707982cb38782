<%@ Page Language="C#" Inherits="Ixlevia.Pagination.Admin" %>
