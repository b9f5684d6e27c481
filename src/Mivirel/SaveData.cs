/*
 * Keeps a single best score in a file, stored as the decimal text of the number encoded in UTF-16.
 * Load fills BestScore from the file and falls back to 0 when the file is missing or cannot be
 * read or parsed. Save overwrites the file with the current value.
 */
using System.Text;

namespace Mivirel
{
  public class SaveData
  {
    private static string filePath = "/Documents/SaveData.dat";
    public  int BestScore = 0;

    public SaveData()
    {
    }
    //-------------------------------------------
    public void Load()
    {
      if(System.IO.File.Exists(filePath) == false)
      {
        // データがない
        BestScore = 0;
      }
      else
      {
        try
        {
          using (System.IO.FileStream fs = System.IO.File.Open(filePath, System.IO.FileMode.Open))
          {
            if( fs == null)
            {
              // 記録データがなかった
              BestScore = 0;
            }
            else
            {
              long length    = fs.Length;
              byte[] tmpData = new byte[length];
              fs.Read(tmpData, 0, (int)length);
              string tmpStr = System.Text.Encoding.Unicode.GetString(tmpData);
              // int.Parse throws on empty or non-numeric text, and the catch below turns that into
              // a score of 0.
              BestScore = int.Parse(tmpStr);
              fs.Close();
            }
          }
        }
        catch
        {
          BestScore = 0;
        }
      }
    }
    //-------------------------------------------
    public void Save()
    {
      // FileMode.Create replaces any earlier file, and a score of 1234 is written as 8 bytes, two
      // per digit. There is no catch here, so I/O errors reach the caller.
      using (System.IO.FileStream fs = System.IO.File.Open(filePath, System.IO.FileMode.Create))
      {
        if( fs == null)
        {
          // 記録データがなかった
          BestScore = 0;
        }
        else
        {
          string scoreStr = BestScore.ToString();
          byte[] tmpData = System.Text.Encoding.Unicode.GetBytes(scoreStr);
          fs.SetLength(tmpData.Length);
          fs.Write(tmpData, 0, tmpData.Length);
          fs.Close();
        }
      }
    }
  }
}
