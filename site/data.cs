/*
 * Lets a page's DataGrid list, edit, delete and add rows of the dns table in an Access database
 * opened through the Jet OLE DB provider. Page_Load opens the shared conn on every request before
 * any grid handler runs. Each handler changes the table or EditItemIndex, where -1 means no row is
 * in edit, and then calls BindData to refill the grid.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Configuration;

public class data : System.Web.UI.Page
{
	public System.Data.OleDb.OleDbConnection conn;
	public System.Web.UI.WebControls.DataGrid datalist;

    public void Page_Load(object sender, System.EventArgs e)
    {
             string  connstr="Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+Server.MapPath(((System.Collections.Specialized.NameValueCollection)ConfigurationSettings.GetConfig("jalvatro"))["database"].ToString());
			conndata(connstr,0);
			if(!Page.IsPostBack) 
			 BindData();
     }

	/// <summary>
	/// Mode 0 opens a fresh connection into conn; any other mode closes it.
	/// </summary>
	public  void conndata(string connstr,int mode)
	{
		if(mode==0)
		{
			conn=new OleDbConnection(connstr);
			conn.Open();
		}
		else
			conn.Close();
	}
	
	public void BindData()
	{
		String sql="Select * from dns";
		OleDbDataAdapter myCommand=new OleDbDataAdapter(sql,conn);
		DataSet ds=new DataSet();
		myCommand.Fill(ds,"dns");
		datalist.DataSource=ds.Tables["dns"].DefaultView;
		datalist.DataBind();
	}
	public void editdata(object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
	{
		datalist.EditItemIndex=e.Item.ItemIndex;
		BindData();
	}
	
	public void updatedata(object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
	{
		string sql;
		String[] TextValues=new String[3];
		// Cells 1 to 3 hold the edit TextBoxes for bs, server and bz; cell 0 holds the id as plain
		// text.
		TextValues[0]=((TextBox)e.Item.Cells[1].Controls[0]).Text;
		TextValues[1]=((TextBox)e.Item.Cells[2].Controls[0]).Text;
		TextValues[2]=((TextBox)e.Item.Cells[3].Controls[0]).Text;
		int ID=int.Parse(e.Item.Cells[0].Text);
		// OLE DB placeholders are positional, so the parameters must be added in bs, server, bz
		// order.
		sql="update dns set bs=?,server=?,bz=? where id="+ID;
		OleDbCommand myCommand=new OleDbCommand(sql,conn);
		myCommand.Parameters.AddWithValue("bs",TextValues[0]);
		myCommand.Parameters.AddWithValue("server",TextValues[1]);
		myCommand.Parameters.AddWithValue("bz",TextValues[2]);
		myCommand.ExecuteNonQuery();
		datalist.EditItemIndex=-1;
		BindData();
	}
		
	public void canceldata(object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
	{
		datalist.EditItemIndex=-1;
		BindData();
	}

	public void deldata(object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
	{
		if(e.CommandName=="delete")
		{
			int ID=int.Parse(e.Item.Cells[0].Text);
			string sql="delete from dns where id="+ID;
			OleDbCommand myCommand=new OleDbCommand(sql,conn);
			myCommand.ExecuteNonQuery();
			BindData();
		}
	}

	public void insertdata(object sender,System.EventArgs e)
	{
		string sql="Insert into dns(bs,server,bz) values('','','')";
		OleDbCommand myCommand=new OleDbCommand(sql,conn);
		myCommand.ExecuteNonQuery();
		// This update changes nothing but returns the table's row count, so 5 rows give
		// EditItemIndex 4, the last grid row, where the new blank row is expected to appear.
		sql="update dns set bs=bs where true";
		myCommand=new OleDbCommand(sql,conn);
		datalist.EditItemIndex=myCommand.ExecuteNonQuery()-1;
		BindData();
	}
}
