/*
 * Looks up a dotted IPv4 address in a binary range file and returns an HTML-escaped line with the
 * location text it finds. ipsearch turns the address into a number, opens the file through
 * data_open, reads the index bounds from the 8-byte header, binary-searches the 7-byte index
 * entries and reads the record the matching entry points to. getstr follows redirect bytes 1 and 2
 * to reach the text, and getchar reads it up to a zero terminator. The reader, the stream and
 * country are instance fields shared by these methods, so the calls depend on data_open having run
 * first.
 */
using System;
using System.IO;

namespace NetworkLookup
{
//获得IP地址
    public class IpLocator
    {
    	private FileStream fs;
    	private  BinaryReader br;
    	/// <summary>
    	/// Holds the mode byte of the current record; getstr sets it to 2 when it follows a mode-2
    	/// redirect.
    	/// </summary>
    	private long country=0;
    	   
/* 打开纯真IP数据库文件 */
		public void data_open(string datafile)
		  {
		     fs=new FileStream(datafile,FileMode.Open,FileAccess.Read); 
             // The encoding passed here decides how ReadChar in getchar turns file bytes into
             // characters.
             br=new BinaryReader(fs,System.Text.Encoding.Default);
		   }
	  
/* 关闭纯真IP数据库文件 */
        public void data_close()
          {
	        br.Close();
	        fs.Close();
	       }
        
/* 获取一个以'\0'结尾的字符串 */
        public string getchar()
           {
	          char ch;
	          string str="";
	          // Each ReadChar may consume more than one byte; reaching the end of the stream
	          // before a zero character makes ReadChar throw.
	          while(true)
	           {
		         ch=br.ReadChar();
		         if(ch==0) break;
		         str+=ch;
	            }
	           return (str);
	           }

/* 从offset位置读取3个字节为一个long，因为地区的记录为以0结束的字符串 */
        public string getstr(long offset)
          {
	         long mode,pos;
	         byte[] buffer;
	         bool with_data=true;
	         pos=offset;
	         // A mode byte of 1 or 2 is followed by a 3-byte little-endian offset to jump to, and
	         // chains of jumps are followed; bytes 02 10 27 00 give pos = 16 + 39*256 = 10000.
	         while(true)
             {
	            br.BaseStream.Seek(pos,0);
		        mode=br.ReadByte();
		        if((mode==1)||(mode==2))
		         {
		           if(mode==2) country=2;
		           buffer=br.ReadBytes(3);
		           pos=buffer[0]+buffer[1]*256+buffer[2]*256*256; 
		  	    }
		       else
		          break;
		      }
		     // Offsets below 12 fall inside the header and yield an empty string.
		     if(pos<12) with_data=false;
		     else
		     {
		        // Seeks back to pos so the byte just read as a mode is read again as text.
		        br.BaseStream.Seek(pos,0);
		        with_data=true;
		      }
		     string str="";
		     if(with_data)
                str=getchar();
	        return (str);
	      }

        private static string HtmlText(string s)
          {
	        if(s==null) return "";
	        // Ampersand is replaced first so the entities added later are not escaped again; null
	        // gives an empty string.
	        return s.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;").Replace("\"","&quot;").Replace("'","&#39;");
          }

/* 查询IP地址并返回 */
       public string ipsearch(string datafile,string ip,string cs2)
          {
	       long headip,tailip,rangb,rangc,mid,rangendip,rangstartip,ipnum,cp,rangcp,rangl;
	       byte[] buffer;
	       string address;
		       string tmp = "";
		       if (cs2 != "<banner-key>")
			       tmp = "版权:示例工作室 http://www.studio.example QQ:10000000<br>";
		   
		       string[] vSplitTest; //分离测试数组
		       bool ok; //是否命中IP段
		       string result;
		
		       vSplitTest=ip.Split('.');
		       long p0,p1,p2,p3;
		       // Only the first four parts are parsed; a bad address returns before the file is
		       // opened.
		       if (vSplitTest.Length<4 || !long.TryParse(vSplitTest[0],out p0) || !long.TryParse(vSplitTest[1],out p1)
		       || !long.TryParse(vSplitTest[2],out p2) || !long.TryParse(vSplitTest[3],out p3)) return tmp+"IP: "+HtmlText(ip)+" 无效的IP地址!";

		       ipnum = p3 + p2 * 256
		       + p1 * 256 * 256
		       + p0 * 256 * 256 * 256;
	           data_open(datafile);
		       buffer=br.ReadBytes(8);
		       // The high byte is cast to long so values of 2^31 and above do not overflow int
		       // arithmetic.
		       headip=buffer[0]+buffer[1]*256+buffer[2]*256*256+(long)buffer[3]*256*256*256;
		       tailip=buffer[4]+buffer[5]*256+buffer[6]*256*256+(long)buffer[7]*256*256*256;
		       // Each index entry is a 4-byte start address plus a 3-byte record offset, so this
		       // is the number of entries minus one.
		       rangb=(tailip-headip)/7;
		       rangl=0;
		       cp=0;
		       rangcp=rangb;
		
		     while (cp!=rangcp)
		     {
			     rangl=(cp+rangcp)/2;
			     mid=headip+((rangl)*7);
			     br.BaseStream.Seek(mid,0);    //设置指针位置
			     buffer=br.ReadBytes(7);
			     rangstartip=buffer[0]+buffer[1]*256+buffer[2]*256*256+(long)buffer[3]*256*256*256;
			     rangc=buffer[4]+buffer[5]*256+buffer[6]*256*256;

			     // The record starts with the 4-byte end address followed by a mode byte.
			     br.BaseStream.Seek(rangc,0);   
			     buffer=br.ReadBytes(5);
			     rangendip=buffer[0]+buffer[1]*256+buffer[2]*256*256+(long)buffer[3]*256*256*256;
			     country=buffer[4];
			     if((rangstartip<=ipnum)&&(rangendip>=ipnum))
			     {
				    break;
			      }
			     if(rangstartip>ipnum)
				    rangcp=rangl;
			     else
				   if((cp+rangcp-rangl*2)==1)
					   cp=rangl+1;
				   else
					   cp=rangl;
		      }

		
		      // Both exit paths reread the chosen entry, and ok is set only if the address lies
		      // inside its range.
		      if (cp==rangcp)
		      rangl=cp;
		      ok=false;
		      mid=headip+((rangl)*7);
		      br.BaseStream.Seek(mid,0);    //设置指针位置
		      buffer=br.ReadBytes(7);
		      rangstartip=buffer[0]+buffer[1]*256+buffer[2]*256*256+(long)buffer[3]*256*256*256;
		      rangc=buffer[4]+buffer[5]*256+buffer[6]*256*256;

		
		      br.BaseStream.Seek(rangc,0);   
		      buffer=br.ReadBytes(5);
		      rangendip=buffer[0]+buffer[1]*256+buffer[2]*256*256+(long)buffer[3]*256*256*256;
		      country=buffer[4];
	
	          if((rangstartip<=ipnum)&&(rangendip>=ipnum)) ok=true;
		      address="";
		      if(ok)
		      {
			     // Mode 1 redirects both strings, mode 2 redirects only the first, with the second
			     // at rangc+8 after the end address, mode byte and offset; otherwise both follow
			     // the end address inline.
			     switch(country)
			     {
			       case 1:			   
			         address=getstr(rangc+4);
					 address+=getstr(br.BaseStream.Position);
				     break;
			       case 2:
				     address=getstr(rangc+4);
				     if(country!=1)
					   address=address+" "+getstr(rangc+8);
				     break;
			       default:
				     address=getstr(rangc+4);
				     address+=getstr(br.BaseStream.Position);
			       		break;
			       }
		     }
		
		     data_close();
		     // No range hit or empty strings both give the unknown-address text.
		     if (address=="")
		     result=tmp+"IP: "+HtmlText(ip)+"<br>地址:未知IP!";
		     else
		        result=tmp+"IP: "+HtmlText(ip)+"<br>地址:"+HtmlText(address);
		     return result;
		   }
        }
}
