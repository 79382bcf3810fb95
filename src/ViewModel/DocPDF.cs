/*
 * Fills the form fields of a PDF template with data from a Certificate and then starts a process
 * on the resulting file. Check stamps Templates\Template.pdf into Template$.pdf, lays that page
 * over Blank.pdf with MergeTwoPdfsToSingle and opens Check$.pdf. Print stamps the template
 * straight into Print$.pdf. Both go through FillFields, which picks each field's font and size
 * from the settings via DefineFontField, shifts field rectangles by the configured offsets, writes
 * text and dates, flattens the form and closes the stamper. All paths are built from the current
 * directory, so it must be the folder holding Templates.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;

using CertifGalvono.Model;

namespace CertifGalvono.ViewModel
{
  /// <summary>
  /// Изготовление PDF-документа
  /// </summary>
  public class DocPDF
  {
    // Список наименований месяцев в родительском падеже.
    List<string> months = new List<string>
      { "января", "февраля", "марта", "апреля", "мая", "июня",
        "июля", "августа", "сентября", "октября", "ноября", "декабря"};

    /// <summary>
    /// Settings are read once, when the object is built; FillFields takes the fonts, font sizes,
    /// field offsets and caption from here.
    /// </summary>
    private readonly ISettingsModel _settings = SettingsModelBuilder.GetNewSettings();
    // данные диплома
    Certificate _dip = new Certificate ();

    ///<summary>
    /// Конструктор объекта PDF документа
    ///</summary>
    public DocPDF(Certificate dip)
    {
      // Replaces the default Certificate from the field initializer; FillFields reads F1 to F11
      // from it.
      _dip = dip;
    }
    ///<summary>
    /// Преобразование целой величины в строку
    /// Если value == 0 , то возвращается пустая строка
    ///</summary>
    ///<param name="value">исходная целая величина</param>
    ///<return>результирующая строка</return>
    string IntString(int value)
    {
      // Zero maps to an empty string so that the field prints blank, e.g. 0 -> "" and 5 -> "5".
      if (value == 0)
        return String.Empty;
      else
        return value.ToString();
    }

    ///<summary>
    /// Определение идентификатора шрифта для поля по его имени
    ///</summary>
    ///<param name="fld">имя поля формы</param>
    ///<return>идентификатор типа шрифта поля</return>
    public int DefineFontField(string fld)
    {
      // Only the day, month and year parts of F8, F9 and F11 get group 1 and only F0 gets group 0.
      // Every other name gets 2, e.g. "F9#1" -> 1 and "F10" -> 2.
      int i = 2; // Таблица 2 - обычные поля
      if (fld == "F8#0" || fld == "F8#1" || fld == "F8#2" ||
      fld == "F9#0" || fld == "F9#1" || fld == "F9#2" ||
      fld == "F11#0" || fld == "F11#1" || fld == "F11#2")
        i = 1; // Таблица 1 - поля дат
      if (fld == "F0")
        i = 0; // Таблица 0 - шапка документа
      return i;
    }

    ///<summary>
    /// Определение факта - блокирует-ли кто-то данный файл
    ///</summary>
    ///<param name="file">файл контролируемый</param>
    ///<return>true/false - заблокирован/ нет</return>
    private bool IsFileLocked(FileInfo file)
    {
      FileStream stream = null;
      try
      {
        // FileShare.None makes the open fail with an IOException while another process holds the
        // file. A missing file also throws a FileNotFoundException, which is an IOException, so it
        // too counts as locked.
        stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
      }
      catch (IOException)
      {
        //the file is unavailable because it is:
        //still being written to
        //or being processed by another thread
        //or does not exist (has already been processed)
        return true;
      }
      finally
      {
        // Releases the handle at once, so the caller can recreate the file.
        if (stream != null)
          stream.Close();
      }
      //file is not locked
      return false;
    }

    ///<summary>
    /// Получение расположения поля на документе по его имени
    ///</summary>
    ///<param name="fld">имя поля формы</param>
    ///<return>rect - размеры прямоугольника</return>
    public static iTextSharp.text.Rectangle GetRectangleInsert(string fld)
    {
      string path_root = Directory.GetCurrentDirectory();
      string path_temp = path_root + "\\Templates\\Template.pdf";
      string path_imag = path_root + "\\Templates\\Image$.pdf";
      // Writes a stamped copy of the template to Image$.pdf, overwriting it, just to read the
      // field's first widget Rect, ordered as lower-left x, lower-left y, upper-right x,
      // upper-right y.
      PdfReader reader = new PdfReader(path_temp);
      PdfStamper stamper = new PdfStamper(reader,
          new FileStream(path_imag, FileMode.Create));
      PdfArray array = stamper.AcroFields.GetFieldItem(fld).GetWidget(0).GetAsArray(PdfName.Rect);
      iTextSharp.text.Rectangle rect = new iTextSharp.text.Rectangle(
          array.GetAsNumber(0).FloatValue, array.GetAsNumber(1).FloatValue,
          array.GetAsNumber(2).FloatValue, array.GetAsNumber(3).FloatValue);
      // The stamper is closed before its reader.
      stamper.Close();
      reader.Close();
      return rect;
    }

    ///<summary>
    /// Создание шрифта из шрифта True Type
    ///</summary>
    ///<param name="fndttf">наименование шрифта</param>
    private iTextSharp.text.Font CreateFontFromTTF(string fndttf)
    {
      iTextSharp.text.Font fnt = null;
      string basefnt = null;

      // Maps the setting's font name to a file in the system Fonts folder; any other name falls
      // back to times.ttf.
      switch (fndttf)
      {
        case "Arial":
          basefnt = "arial.ttf";
          break;
        case "Times New Roman":
          basefnt = "times.ttf";
          break;
        case "Courier New":
          basefnt = "cour.ttf";
          break;
        default:
          basefnt = "times.ttf";
          break;
      }
      try
      {
        // IDENTITY_H encoding lets the TrueType font carry Cyrillic, and NOT_EMBEDDED leaves it
        // out of the PDF. Size 12 does not matter to FillFields, which takes only BaseFont and
        // sets the size per field.
        fnt = new iTextSharp.text.Font(iTextSharp.text.pdf.BaseFont.CreateFont(
           System.IO.Path.Combine(
           System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts), basefnt),
            BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED),
          12, iTextSharp.text.Font.NORMAL);
      }
      catch (Exception e)
      {
        // Used when the font file cannot be loaded. Helvetica has no Cyrillic, so Russian text
        // would print blank: the user is told.
        MessageBox.Show("Не удалось загрузить шрифт " + basefnt + ": " + e.Message);
        // As above, FillFields uses only this font's BaseFont, so size 8 does not reach the
        // fields.
        fnt = FontFactory.GetFont(FontFactory.HELVETICA, 8, iTextSharp.text.Font.NORMAL);
      }
      return fnt;
    }

    ///<summary>
    /// Заполнение полей на бланке
    ///</summary>
    ///<param name="stamper">заполняемый шаблон</param>
    ///<param name="indtab">вид таблицы</param>
    public void FillFields(PdfStamper stamper, int indtab)
    {
      AcroFields af = stamper.AcroFields;
      float size = 0;
      // Each of the three fonts is built once per call, and each failure shows its own message
      // box.
      iTextSharp.text.Font fntcaption = CreateFontFromTTF(_settings.FntCaption.ToString());
      iTextSharp.text.Font fntdata = CreateFontFromTTF(_settings.FntData.ToString());
      iTextSharp.text.Font fnttext = CreateFontFromTTF(_settings.FntText.ToString());
      iTextSharp.text.Font fnt = null;

      // Если шаблон содержит заполняемые поля
      if (af != null && af.Fields != null && af.Fields.Count > 0)
      {
        foreach (string fld in af.Fields.Keys)
        {
          // DefineFontField returns only 0, 1 or 2, so one of the branches below always sets fnt
          // and size before they are used.
          int tf = DefineFontField(fld);
          if (tf == 0)
          {
            fnt = fntcaption;
            size = (float)_settings.FntCaptionSize;
          }
          if (tf == 1)
          {
            fnt = fntdata;
            size = (float)_settings.FntDataSize;
          }
          if (tf == 2)
          {
            fnt = fnttext;
            size = (float)_settings.FntTextSize;
          }
          af.SetFieldProperty(fld, "textfont", fnt.BaseFont, null);
          af.SetFieldProperty(fld, "textsize", size, null);
          // Only the field's first widget is moved.
          PdfArray array = af.GetFieldItem(fld).GetWidget(0).GetAsArray(PdfName.Rect);
          if ((fld[0] == 'D') || (fld[0] == 'F'))
          {
            // Both corners shift by the same amount, so the field moves but keeps its size. For
            // example, Rect [100,700,300,720] with FLeft 5 and FTop 10 becomes [95,690,295,710].
            array[1] = new PdfNumber(array.GetAsNumber(1).FloatValue - _settings.FTop);
            array[0] = new PdfNumber(array.GetAsNumber(0).FloatValue - _settings.FLeft);
            array[3] = new PdfNumber(array.GetAsNumber(3).FloatValue - _settings.FTop);
            array[2] = new PdfNumber(array.GetAsNumber(2).FloatValue - _settings.FLeft);
          }
        }
      }
      
      // The caption goes to F0, which DefineFontField maps to the caption font.
      af.SetField("F0", _settings.Caption);

      char[] cd = new char[] { '\n' };
      
      // Поля вывода строк данных
      string[] sa;
      if (_dip.F1 != null)
      {
        // TokenizeFio puts each word of the full name on a line of its own; line k goes to field
        // F1#k. Only '\n' splits, so a "\r\n" ending leaves '\r' on each piece.
        sa = TokenizeFio(_dip.F1).Split(cd);
        if (sa != null)
        for (int k = 0; k < sa.Length; k++)
        {
          string s = "F1#" + k.ToString();
          if (sa[k] != null)
            af.SetField(s, sa[k]);
        }
      }
      if (_dip.F2 != null)
      {
        // F2 to F7 follow the same pattern: line k of the text goes to field Fn#k.
        sa = _dip.F2.Split(cd);
        if (sa != null)
        for (int k = 0; k < sa.Length; k++)
        {
          string s = "F2#" + k.ToString();
          if (sa[k] != null)
            af.SetField(s, sa[k]);
        }
      }
      if (_dip.F3 != null)
      {
        sa = _dip.F3.Split(cd);
        if (sa != null)
        for (int k = 0; k < sa.Length; k++)
        {
          string s = "F3#" + k.ToString();
          if (sa[k] != null)
            af.SetField(s, sa[k]);
        }
      }
      if (_dip.F4 != null)
      {
        sa = _dip.F4.Split(cd);
        if (sa != null)
        for (int k = 0; k < sa.Length; k++)
        {
          string s = "F4#" + k.ToString();
          if (sa[k] != null)
            af.SetField(s, sa[k]);
        }
      }
      if (_dip.F5 != null)
      {
        sa = _dip.F5.Split(cd);
        if (sa != null)
        for (int k = 0; k < sa.Length; k++)
        {
          string s = "F5#" + k.ToString();
          if (sa[k] != null)
            af.SetField(s, sa[k]);
        }
      }
      if (_dip.F6 != null)
      {
        sa = _dip.F6.Split(cd);
        if (sa != null)
        for (int k = 0; k < sa.Length; k++)
        {
          string s = "F6#" + k.ToString();
          if (sa[k] != null)
            af.SetField(s, sa[k]);
        }
      }
      if (_dip.F7 != null)
      {
        sa = _dip.F7.Split(cd);
        if (sa != null)
        for (int k = 0; k < sa.Length; k++)
        {
          string s = "F7#" + k.ToString();
          if (sa[k] != null)
            af.SetField(s, sa[k]);
        }
      }

      // Поля вывода дат
      if (_dip.F8.Day <= 9)
        af.SetField("F8#0", "0" + _dip.F8.Day.ToString());
      else
        af.SetField("F8#0", _dip.F8.Day.ToString());
      // The day was zero-padded just above (5 -> "05"). Month 1 to 12 picks its genitive name from
      // months[0] to months[11], e.g. 3 -> "марта".
      af.SetField("F8#1", months[_dip.F8.Month - 1]);
      // A four-digit year keeps only its last two digits.
      af.SetField("F8#2", _dip.F8.Year.ToString().Substring(2));

      if (_dip.F9.Day <= 9)
        af.SetField("F9#0", "0" + _dip.F9.Day.ToString());
      else
        af.SetField("F9#0", _dip.F9.Day.ToString());
      af.SetField("F9#1", months[_dip.F9.Month - 1]);
      af.SetField("F9#2", _dip.F9.Year.ToString().Substring(2));
      // F10 is a single text field and gets font group 2.
      af.SetField("F10", _dip.F10);
      if (_dip.F11.Day <= 9)
        af.SetField("F11#0", "0" + _dip.F11.Day.ToString());
      else
        af.SetField("F11#0", _dip.F11.Day.ToString());
      af.SetField("F11#1", months[_dip.F11.Month - 1]);
      af.SetField("F11#2", _dip.F11.Year.ToString().Substring(2));

      // Разрушение формы
      stamper.FormFlattening = true;
      // Flattening turns the filled fields into static page content. Closing writes the output
      // file, so the caller's stamper must not be used after this.
      stamper.Close();    // закрытие документа
    }

    // Разнесение ФИО студента в поля построчно
    private string TokenizeFio(string fio)
    {
      char[] cd = new char[] { ' ' };
      string strBuf = "";

      // FillFields checks for null before calling, so this only guards direct calls.
      if (fio == null) return null;

      // Splitting on a single space leaves empty entries where spaces repeat; the loop skips them.
      string[] sa = fio.Split(cd);

      foreach (string s in sa)
      {
        if (s == " " || s == "") continue;
        strBuf = strBuf + s + "\r\n";
      }

      // Drops the trailing "\r\n". For example, "A  B C" becomes "A\r\nB\r\nC", which FillFields
      // then splits on '\n' into "A\r", "B\r" and "C".
      if (strBuf.Length > 0) strBuf = strBuf.Substring(0, strBuf.Length - 2);

      return strBuf;
    }

    ///<summary>
    /// Формирование файла документа для контрольной печати
    ///</summary>
    public void Check()
    {
      string path_root = Directory.GetCurrentDirectory();
      string path_blnk = path_root + "\\Templates\\Blank.pdf";
      string path_temp = path_root + "\\Templates\\Template.pdf";
      string path_temv = path_root + "\\Templates\\Template$.pdf";
      string path_outp = path_root + "\\Templates\\Check$.pdf";

      // The lock checks run only when Check$.pdf already exists. The template is tested too, and
      // any failure ends the method before any file is written.
      if (File.Exists(path_outp))
      {
        FileInfo mf = new FileInfo(path_outp);
        if (IsFileLocked(mf))
        {
          MessageBox.Show("Завершите программу просмотра(печати) документа!!!");
          return;
        }
        mf = new FileInfo(path_temp);
        if (IsFileLocked(mf))
        {
          MessageBox.Show("Завершите программу просмотра(печати) документа!!!");
          return;
        }
      }
      PdfReader reader = new PdfReader(path_temp);
      // FillFields closes this stamper, which completes Template$.pdf before the merge reads it.
      PdfStamper stamper = new PdfStamper(reader, new FileStream(path_temv, FileMode.Create));
      FillFields(stamper, 0);
      // twop is false, so only page 1 of the filled template is drawn over page 1 of the blank.
      MergeTwoPdfsToSingle(path_blnk, path_temv, path_outp, false);
      // The reader is closed only after FillFields has closed the stamper built on it.
      reader.Close();

      // The process is given the PDF itself, not a program, to open it.
      Process process = new Process();
      ProcessStartInfo si = new ProcessStartInfo();
      si.WindowStyle = ProcessWindowStyle.Normal;
      si.FileName = path_outp;
      process.StartInfo = si;
      process.Start();
    }

    public static void MergeTwoPdfsToSingle(string inputFile1, string inputFile2, string outputFile, bool twop)
    {
      PdfReader reader1 = new PdfReader(inputFile1);
      PdfReader reader2 = new PdfReader(inputFile2);
      Document doc = new Document();
      
      try
      {
        PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(outputFile, FileMode.Create));
        doc.Open();
        PdfContentByte cb = writer.DirectContent;

        // The output page takes its size from page 1 of the first file; the second file's page is
        // drawn at the same origin.
        doc.SetPageSize(reader1.GetPageSize(1));
        doc.NewPage();
        PdfImportedPage p1p1 = writer.GetImportedPage(reader1, 1);
        PdfImportedPage p2p1 = writer.GetImportedPage(reader2, 1);
        
        // Drawing order sets the layering: the second file's page lies on top of the first.
        cb.AddTemplate(p1p1, 0, 0);
        cb.AddTemplate(p2p1, 0, 0);
        if (twop)
        {
          // With twop set, both inputs must have a second page.
          PdfImportedPage p1p2 = writer.GetImportedPage(reader1, 2);
          PdfImportedPage p2p2 = writer.GetImportedPage(reader2, 2);
          doc.NewPage();
          cb.AddTemplate(p1p2, 0, 0);
          cb.AddTemplate(p2p2, 0, 0);
        }
      }
      catch (Exception e)
      {
        throw e;
      }
      finally
      {
        // Closing the document finishes the output file; the readers are closed after it, even if
        // an exception was thrown.
        doc.Close();
        reader1.Close();
        reader2.Close();
      }
    }

    ///<summary>
    /// Формирование файла документа для печати
    ///</summary>
    public void Print()
    {
      string path_root = Directory.GetCurrentDirectory();
      string path_temp = path_root + "\\Templates\\Template.pdf";
      string path_outp = path_root + "\\Templates\\Print$.pdf";

      if (File.Exists(path_outp))
      {
        FileInfo mf = new FileInfo(path_outp);
        if (IsFileLocked(mf))
        {
          MessageBox.Show("Завершите программу просмотра(печати) документа!!!");
          return;
        }
        mf = new FileInfo(path_temp);
        if (IsFileLocked(mf))
        {
          MessageBox.Show("Завершите программу просмотра(печати) документа!!!");
          return;
        }
      }
      // Unlike Check, there is no blank underlay: the filled template itself is the printed file.
      PdfReader reader = new PdfReader(path_temp);
      PdfStamper stamper = new PdfStamper(reader,
        new FileStream(path_outp, FileMode.Create));
      FillFields(stamper, 0);
      reader.Close();

      Process process = new Process();
      ProcessStartInfo si = new ProcessStartInfo();
      si.WindowStyle = ProcessWindowStyle.Normal;
      si.FileName = path_outp;
      process.StartInfo = si;
      process.Start();
    }
  }
}
