/*
 * Plain settings holder: Tx, Score, MiaoShu, konghang and TotalScore values alongside a TextBox
 * reference, ScoreTxt.
 */
using System.Windows.Forms;
namespace DataClass.DealAsposeWord
{
   public class TxSetting
    {
       public string Tx { get; set; }
       public double Score { get; set; }
       public string MiaoShu { get; set; }
       public int konghang { get; set; }
       public double TotalScore { get; set; }
       public TextBox ScoreTxt { get; set; }

    }
}
