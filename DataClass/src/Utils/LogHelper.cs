/*
 * Records log entries in text files beside the executable or, when Myclass.boolConnect() returns
 * true, in the database and through HTTP posts. The static constructor sets the log.txt, info.txt
 * and debug.txt paths and creates any missing file before first use. softname and orderid are
 * shared static state that the short overloads pass on, so every later entry carries whatever was
 * set last. AppendLog(string) always writes to log.txt. Append and the three-string AppendLog use
 * the LogFile table or info.txt. Exception entries are posted or go to debug.txt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace DataClass.Utils
{
    public class LogHelper
    {
        private static string path;
        private static string infopath;
        private static string debugpath;
        public static string softname;//记录调用的软件名
        public static string orderid;//订单ID
        static LogHelper()
        {
            path = Application.StartupPath + "\\" + "log.txt";
            infopath = Application.StartupPath + "\\" + "info.txt";
            debugpath = Application.StartupPath + "\\" + "debug.txt";
            softname = "";
            orderid = "";
            if (!File.Exists(path)) File.Create(path).Close();
            if (!File.Exists(debugpath)) File.Create(debugpath).Close();
            if (!File.Exists(infopath)) File.Create(infopath).Close();
        }

        /// <summary>
        /// 报错加记录
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="sqlstr"></param>
        public static void AppendLog(Exception ex,string sqlstr)
        {
            AppendLog(orderid,softname,ex,sqlstr);
        }

        public static void AppendLog(Exception ex)
        {
            AppendLog(orderid,softname,ex,"");
        }

        public static void Append(string info)
        {
            AppendLog(orderid,softname,info);
        }

        public static void AppendLog(string info)
        {
            // The string info argument picks the four-string overload over the Exception one. The
            // two empty strings make that overload leave out the order and software lines.
            AppendLog("","",info,path);
        }

        /// <summary>
        /// Each entry is a time line, then optional order, software and message lines (each left
        /// out when empty), then a dashed separator.
        /// </summary>
        public static void AppendLog(string orderid, string softname, string info,string filepath)
        {
            StreamWriter sw = File.AppendText(filepath);
            sw.WriteLine("时间:" + DateTime.Now.ToString());
            if (!string.IsNullOrEmpty(orderid)) sw.WriteLine("订单ID:" + orderid);
            if (!string.IsNullOrEmpty(softname)) sw.WriteLine("软件名称:" + softname);
            if (!string.IsNullOrEmpty(info)) sw.WriteLine("消息:" + info);
            sw.WriteLine("------------------------------------");
            sw.Flush();
            sw.Close();
        }

        public static void AppendLog(string orderid,string softname,string detail)
        {
            if (Myclass.boolConnect())
                 new Myclass().getsqlcom(" Insert into LogFile (orderid,softname,detail,time) values (@0,@1,@2,@3)", new object[] { orderid, softname, detail, DateTime.Now.ToString("yyyy-MM-dd HH:mm") });
            else AppendLog(orderid, softname, detail, infopath);
        }

        /// <summary>
        /// The version stored for this software name is queried before the connection is checked.
        /// Single quotes in softname are doubled so the value stays inside the SQL literal.
        /// </summary>
        public static void AppendLog(string orderid, string softname, Exception ex, string sqlstr)
        {
            Myclass myclass = new Myclass();
            string banben = myclass.getsqldata("select 版本号 from 软件版本管理 where 软件名称='" + (softname ?? "").Replace("'", "''") + "'");
            string detail = "当前版本:" + MyModule.softversion + Environment.NewLine + "最新版本:" + banben + Environment.NewLine +
                "订单ID:" + orderid + Environment.NewLine + "软件名称:" + softname + Environment.NewLine + "错误信息:" + ex.Message + Environment.NewLine;
            if (!string.IsNullOrEmpty(sqlstr)) 
            {
                detail += "sql语句:" + sqlstr + Environment.NewLine;
            }
            if (Myclass.boolConnect())
            {
                // Only the text sent to the HTTP services is cut to 1024 characters; a
                // 1500-character detail keeps its first 1024. The stack trace is added after the
                // cut, in the upload.
                if (detail.Length>1024) detail= detail.Substring(0, 1024);
                List<string> openids = myclass.getListString(@" select openid from info_management where 组别='管理员' or 组别='软件工程师'", "openid");
                // The key is the time down to a ten-thousandth of a second, then "_" and the order
                // id. It names the upload and appears in each message's link.
                string datetime = string.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now) + "_" + orderid;
                string returninfo = HttpService.Post(detail+ "错误定位:"+ex.StackTrace, "http://www.errorlog.example/UploadErrorLog.aspx?site=" + datetime, 10);
                string access_token = myclass.getsqldata("select AccessToken from AccessToken");
                // Each openid from info_management rows in the 管理员 or 软件工程师 group is sent its own
                // text message.
                foreach (var openid in openids)
                {
                    string itemstr = ReplyType.Message_SendText(openid, detail + "错误地址:http://www.errorlog.example/" + datetime+".txt");
                    returninfo = HttpService.Post(itemstr, @"https://api.weixin.qq.com/cgi-bin/message/custom/send?access_token=" + access_token,10);
                }
            }
            else AppendLog(orderid, softname, detail, debugpath);
        }

        /// <summary>
        /// Writes to BaseDirectory\sTitle\fileName.txt and creates the folder first. bAppend true
        /// adds to the file; false replaces it. Each entry is the time in brackets, the text and a
        /// blank line.
        /// </summary>
        public static void WriteLog(string sTitle, string fileName, string sInfo, bool bAppend)
        {
            string loggerDir = System.AppDomain.CurrentDomain.BaseDirectory;
            loggerDir = Path.Combine(loggerDir, sTitle);
            if (!Directory.Exists(loggerDir))
            {
                Directory.CreateDirectory(loggerDir);
            }
            loggerDir = Path.Combine(loggerDir, fileName + ".txt");
            try
            {
                FileMode fileMode;
                if (bAppend)
                    fileMode = FileMode.Append;
                else
                    fileMode = FileMode.Create;
                FileStream fsw = new FileStream(loggerDir, fileMode, FileAccess.Write);
                StreamWriter swr = new StreamWriter(fsw);
                string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                swr.Write("[" + time + "]" + sInfo + "\r\n\r\n");
                swr.Close();
                fsw.Close();
            }
            catch (Exception err)
            {
                throw err;
            }
        }

    }
}
