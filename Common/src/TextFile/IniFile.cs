/*
 * Looks up key=value entries in a text file, caching the file's text after the first read. Typed
 * readers go through Read, and the Improve methods keep the caller's default when the file is
 * missing or the value is empty.
 */
using System;
using System.IO;
using Common.String;

namespace Common.TextFile
{
  public class IniFile
  {
    private readonly string filePath;
    private string fileContent;

    public IniFile(string filePath)
    {
      this.filePath = filePath;
    }

    public string Read(IniFile_KeyName keyName)
    {
      string result = string.Empty;

      if (!File.Exists(this.filePath))
      {
        return result;
      }

      // Once cached, the text is never re-read, so later edits to the file are not seen.
      if (string.IsNullOrEmpty(this.fileContent))
      {
        this.fileContent = File.ReadAllText(this.filePath);
      }

      // Matches a line break, the key name and '=', then takes the text up to the next line break.
      result = new ExtractorFromString()
        .GetStringBetween(
          this.fileContent,
          string.Format("{0}{1}=", Environment.NewLine, keyName),
          Environment.NewLine,
          true);

      return result;
    }

    public bool Read_AsBool(IniFile_KeyName keyName)
    {
      // This check is case-sensitive: 'True' gives false here but true in ImproveBoolean.
      return this.Read(keyName) == true.ToString().ToLower();
    }

    public string Improve(IniFile_KeyName keyName, string initialValue)
    {
      string result = initialValue;
      var valueFromFile = this.Read(keyName);
      if (!string.IsNullOrEmpty(valueFromFile))
      {
        result = valueFromFile;
      }

      return result;
    }

    public bool ImproveBoolean(IniFile_KeyName keyName, bool initialValue)
    {
      bool result = initialValue;
      var valueFromFile = this.Read(keyName);
      if (!string.IsNullOrEmpty(valueFromFile))
      {
        result = string.Equals(valueFromFile, true.ToString(), StringComparison.InvariantCultureIgnoreCase);
      }

      return result;
    }

    public int ImproveInteger(IniFile_KeyName keyName, int initialValue)
    {
      int result = initialValue;
      var valueFromFile = this.Read(keyName);
      if (!string.IsNullOrEmpty(valueFromFile))
      {
        // int.Parse throws on non-numeric text rather than falling back to initialValue.
        result = int.Parse(valueFromFile);
      }

      return result;
    }
  }
}
