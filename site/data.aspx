<%@ Page Language="C#" Inherits="data" %>
<html><body><form runat="server">
<asp:DataGrid id="datalist" runat="server" AutoGenerateColumns="false" OnEditCommand="editdata" OnUpdateCommand="updatedata" OnCancelCommand="canceldata" OnDeleteCommand="deldata">
<Columns>
<asp:BoundColumn DataField="id" HeaderText="id" ReadOnly="true" />
<asp:BoundColumn DataField="bs" HeaderText="bs" />
<asp:BoundColumn DataField="server" HeaderText="server" />
<asp:BoundColumn DataField="bz" HeaderText="bz" />
<asp:EditCommandColumn EditText="编辑" UpdateText="更新" CancelText="取消" />
<asp:ButtonColumn Text="删除" CommandName="delete" />
</Columns>
</asp:DataGrid>
<asp:Button id="add" runat="server" Text="添加" OnClick="insertdata" />
</form></body></html>
