using System.Collections.Generic;

namespace DataClass
{
    /// <summary>
    /// One statement of a MyModule transaction batch and its positional parameters.
    /// </summary>
    public class SqlStrParameter
    {
        public string strsql { get; set; }
        public object[] pram { get; set; }
    }

    /// <summary>
    /// The statements that MyModule.getsqlcom(List&lt;SqlObject&gt;) runs in one transaction.
    /// </summary>
    public class SqlObject
    {
        public List<SqlStrParameter> sqlstrparameterlist { get; set; }
    }

    /// <summary>
    /// The fields that WordImportHelper.GetQuesFromWordTohtml fills for each question.
    /// </summary>
    public interface InterfaceTitle
    {
        int 序号 { get; set; }
        string 题目 { get; set; }
        string 答案 { get; set; }
        string 题目类型 { get; set; }
    }
}
