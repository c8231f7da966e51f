<%@ Page Language="C#" %><%-- Test helper, copied into the test site only: the code the captcha image shows. --%><%= Session["ValidateCode"] %>
