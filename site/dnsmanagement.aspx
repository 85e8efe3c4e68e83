<%@ Page Language="C#" Inherits="dnsip" %>
<html><body><form runat="server">
<asp:TextBox id="dns" runat="server" />
<asp:DropDownList id="score" runat="server"><asp:ListItem>域名</asp:ListItem><asp:ListItem>IP</asp:ListItem></asp:DropDownList>
<asp:Button id="chk" runat="server" Text="查询" OnClick="dns_chk" /><br>
<asp:Label id="result" runat="server" />
</form></body></html>
