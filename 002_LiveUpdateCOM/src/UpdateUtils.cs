/*
 * Loads the update list, decides which updates are still pending, records installed updates in the
 * INI file and reports registration and usage data to web pages. DownloadUpdateXML fetches
 * update.xml through DownloadUtils, and LoadUpdateArray parses it into UpdateType arrays that
 * CreateUpdateListText, DownloadSpecialFile and RecordAllUpdatesForFileName read later, so a
 * successful load must come first. Install state comes from the INI [updates] section and from the
 * last write time of belsano.exe. The three reporting methods share CompleteFlag, SuccessFlag and
 * StartTime, and they load a URL in a hidden WebBrowser while pumping messages until the page
 * completes or a timeout passes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;

namespace LiveUpdateCOM
{
  /// <summary>
  /// Dual COM interface, so COM clients can call these methods through the vtable or late-bound
  /// through IDispatch; the optional parameters appear to those clients as defaults.
  /// </summary>
  [Guid("EE79E1E6-22FF-4D86-A46D-606A3219CAC8"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
  public interface ILiveUpdate
  {
    bool CheckForLiveUpdates(ref string UpdateList);
    bool UpdateStatistics();
    bool RegisterSoftware(string MessageString);
    bool DownloadLicenseFile(bool SilentFlag = false, bool VBRunFlag = false);
    string DownloadLiveUpdater(bool SilentFlag = true);
    string DownloadMatLib(bool silent = true);
    bool InstallMatLib(string dest, bool silent = true);
  }
  
  public class UpdateUtils
  {
    /// <summary>
    /// Only used to load reporting URLs; its DocumentCompleted event is the sole place CompleteFlag
    /// becomes true.
    /// </summary>
    private WebBrowser webBrowser = new WebBrowser();
    /// <summary>
    /// Full path of the running host executable; UpdaterVersion dates this file.
    /// </summary>
    private string strFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName);
    private string strFileName = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName).ToLower();
    private DownloadUtils downloadUtils = new DownloadUtils();
    /// <summary>
    /// Set false before each navigation and true by WebBrowser_DocumentCompleted; the wait loops
    /// poll it.
    /// </summary>
    private bool CompleteFlag;
    private bool SuccessFlag;
    private DateTime StartTime;
    /// <summary>
    /// These arrays start empty so callers see zero entries before LoadUpdateArray runs; they are
    /// replaced together only after parsing finishes.
    /// </summary>
    public string[] UniqueUpdateFiles = new string[0];
    public UpdateType[] Updates = new UpdateType[0];
    public UpdateType[] SpecialFiles = new UpdateType[0];
    public UpdateType[] AvailableUpdates = new UpdateType[0];
    public UpdateUtils()
    {
      webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(WebBrowser_DocumentCompleted);
    }

    public bool DownloadUpdateXML()
    {
      bool functionReturnValue = false;
      // On failure the local update.xml is deleted and the arrays keep whatever they held before.
      if (!downloadUtils.DownloadFile("update.xml", false, true, "")) // did not download
      {
        string message = @"Your computer is unable to download the update list for Northwind Costing.";
        message += Environment.NewLine + @"Please have your System Administrator 'White List' www.updates.example and support2.updates.example";
        MessageBox.Show(message);
        string FileName = Path.Combine(CompanyUtils.currentDirectory, "update.xml");
        FileUtils.DeleteFile(FileName);
        functionReturnValue = false;
      }
      else
      {
        // StartupCheck is false here, so a version mismatch shows a message and ends the process.
        LoadUpdateArray();
        functionReturnValue = true;
      }
      return functionReturnValue;
    }

    /// <summary>
    /// Appends the pending-update text to the caller's string and returns true only when at least
    /// one update is pending; any exception is swallowed and gives false.
    /// </summary>
    public bool CheckForLiveUpdates(ref string UpdateList)
    {
      bool functionReturnValue = false;
      try
      {
        if (DownloadUpdateXML())
        {
          // CreateUpdateListText resets and refills downloadUtils.UpdateCount, which the next line
          // reads.
          UpdateList = UpdateList + CreateUpdateListText();
          functionReturnValue = downloadUtils.UpdateCount > 0;
        }
      }
      catch (Exception)
      {
      }
      return functionReturnValue;
    }

    private void LoadUpdateArray(bool StartupCheck = false)
    {

      var Doc = new XmlDocument();

      // Without belsano.exe the reference date falls back to 360 days ago, so only older updates
      // are treated as installed by date.
      var lastSystemUpdateDate = DateTime.Now.AddDays(-360);
      var path = Path.Combine(CompanyUtils.currentDirectory, @"belsano.exe");
      if (System.IO.File.Exists(path))
      {
        lastSystemUpdateDate = System.IO.File.GetLastWriteTime(path);
      }

      var filePath = Path.Combine(CompanyUtils.currentDirectory, "update.xml");
      Doc.Load(filePath);

      // The version is compared as text, with the system version formatted in the invariant
      // culture so the decimal separator is the same on every locale.
      if (Doc.SelectSingleNode("MSEXML/UpdateInfo/Version").InnerText != CompanyUtils.SYSTEM_VERSION.ToString(System.Globalization.CultureInfo.InvariantCulture))
      {
        // At startup a mismatch returns quietly, leaving the arrays unchanged.
        if (StartupCheck) return;

        MessageBox.Show("There is a version mismatch between your system and " + filePath + Environment.NewLine + Doc.SelectSingleNode("MSEXML/UpdateInfo/Version").InnerText + "<>" + CompanyUtils.SYSTEM_VERSION.ToString());
        Environment.Exit(0);
      }

      // Every parse finishes before any field is assigned, so a malformed file throws without
      // leaving the arrays half updated.
      var specialFiles = LoadSpecialFiles(Doc);
      var updates = LoadUpdates(Doc, lastSystemUpdateDate);
      var availableUpdates = GetAvailableUpdates(updates);

      // Holds every file name, installed or not, with duplicates removed; names are already lower
      // case, so case variants collapse too.
      UniqueUpdateFiles = GetFilesToUpdate(updates).ToArray();
      AvailableUpdates = availableUpdates.ToArray();
      Updates = updates.ToArray();
      SpecialFiles = specialFiles.ToArray();
    }

    /// <summary>
    /// Keeps only entries whose Installed flag was left false by SetUpdateInstallStatus.
    /// </summary>
    private static List<UpdateType> GetAvailableUpdates(List<UpdateType> Updates)
    {
      var availableUpdates = new List<UpdateType>();
      foreach (var update in Updates)
      {
        if (update.Installed == false)
        {
          availableUpdates.Add(update);
        }
      }
      return availableUpdates;
    }

    private static HashSet<string> GetFilesToUpdate(List<UpdateType> Updates)
    {
      var result = new HashSet<string>();
      foreach (UpdateType item in Updates)
      {
        Debug.Write(item.FileName + " ");
        result.Add(item.FileName);
      }
      return result;
    }

    /// <summary>
    /// Builds one UpdateType per child of UpdateList; a missing attribute throws, because
    /// GetNamedItem returns null, and numbers are parsed with the current culture.
    /// </summary>
    private static List<UpdateType> LoadUpdates(XmlDocument Doc, DateTime lastSystemUpdateDate)
    {
      var result = new List<UpdateType>();
      XmlNodeList updateNodes = Doc.SelectSingleNode("MSEXML/UpdateList").ChildNodes;

      foreach (XmlNode updateNode in updateNodes)
      {
        // A NOTIFY value that is not true or false leaves notify false.
        bool.TryParse(updateNode.Attributes.GetNamedItem("NOTIFY").InnerText, out bool notify);

        UpdateType newUpdate = new UpdateType()
        {
          Name = updateNode.Attributes.GetNamedItem("NAME").InnerText,
          Description = updateNode.Attributes.GetNamedItem("DESCRIPTION").InnerText,
          FileName = updateNode.Attributes.GetNamedItem("FILENAME").InnerText.ToLower(),
          UpdateNumber = int.Parse(updateNode.Attributes.GetNamedItem("UPDATENUM").InnerText),
          WCID = short.Parse(updateNode.Attributes.GetNamedItem("WCID").InnerText),
          Size = double.Parse(updateNode.Attributes.GetNamedItem("SIZE").InnerText),
          Notify = notify
        };
        // Unparsable DATE or FILEDATE values leave DateTime.MinValue in place.
        if (DateTime.TryParse(updateNode.Attributes.GetNamedItem("DATE").InnerText, out DateTime parsedCreateDate))
        {
          newUpdate.CreateDate = parsedCreateDate;
        }
        if (DateTime.TryParse(updateNode.Attributes.GetNamedItem("FILEDATE").InnerText, out DateTime parsedFileDate))
        {
          newUpdate.FileDate = parsedFileDate;
        }

        // Passed by ref because UpdateType is a struct; the method sets Installed on this local
        // copy before it is added.
        SetUpdateInstallStatus(lastSystemUpdateDate, ref newUpdate);
        result.Add(newUpdate);
      }
      return result;
    }

    /// <summary>
    /// Special files carry only a name, size and file date; they are looked up by name for download
    /// progress.
    /// </summary>
    private static List<UpdateType> LoadSpecialFiles(XmlDocument Doc)
    {
      var result = new List<UpdateType>();
      XmlNodeList specialFileNodes = Doc.SelectSingleNode("MSEXML/FileList").ChildNodes;

      foreach (XmlNode fileNode in specialFileNodes)
      {
        UpdateType newFile = new UpdateType()
        {
          Name = fileNode.Attributes.GetNamedItem("NAME").InnerText,
          Size = double.Parse(fileNode.Attributes.GetNamedItem("SIZE").InnerText)
        };
        if (DateTime.TryParse(fileNode.Attributes.GetNamedItem("FILEDATE").InnerText, out DateTime parsedFileDate))
        {
          newFile.FileDate = parsedFileDate;
        }
        result.Add(newFile);
      }
      return result;
    }

    /// <summary>
    /// The first matching rule marks an update installed: no file name, an INI true flag under its
    /// update number, an INI date for its file on or after FileDate, or a create date more than a
    /// day before the reference date. Otherwise it stays pending.
    /// </summary>
    private static UpdateType SetUpdateInstallStatus(DateTime SystemCreationDate, ref UpdateType update)
    {
      if (string.IsNullOrEmpty(update.FileName))
      {
        MarkUpdateInstalled(ref update);
      }
      else if (IniUtils.GetINIBoolean(CompanyUtils.iniFilePath, "updates", update.UpdateNumber.ToString(), false))
      {
        MarkUpdateInstalled(ref update);
      }
      else if (IniUtils.GetINIDate(CompanyUtils.iniFilePath, "updates", update.FileName, default(DateTime)) >= update.FileDate)
      {
        MarkUpdateInstalled(ref update);
      }
      else if (update.CreateDate < SystemCreationDate.AddDays(-1))
      {
        // if the create date is earlier than 24 hours before the installation date of belsano.exe then mark is as if it is installed
        MarkUpdateInstalled(ref update);
      }
      else
      {
        update.Installed = false;
        Debug.Print("");
      }

      return update;
    }

    /// <summary>
    /// Matches names case-insensitively; with no match it returns a default UpdateType, so callers
    /// get size 0 and DateTime.MinValue.
    /// </summary>
    private UpdateType GetSpecialFile(string FileName)
    {
      for (int I = 0; I < SpecialFiles.Length; I++)
      {
        if (SpecialFiles[I].Name.ToLower() == FileName.ToLower())
        {
          return SpecialFiles[I];
        }
      }

      return new UpdateType();
    }

    public float GetSpecialFileSize(string FileName)
    {
      return (float)GetSpecialFile(FileName).Size;
    }

    public DateTime GetSpecialFileDate(string FileName)
    {
      return GetSpecialFile(FileName).FileDate;
    }

    /// <summary>
    /// Sets the progress fields that DownloadUtils reports before starting the transfer.
    /// </summary>
    public bool DownloadSpecialFile(string FileName, bool SystemEscapeFlag = false)
    {

      downloadUtils.TotalSize = GetSpecialFileSize(FileName);
      var FileDate = GetSpecialFileDate(FileName);
      downloadUtils.DownloadedSize = 0;
      downloadUtils.CurrentFileName = FileName;
      downloadUtils.DownloadInProgressFlag = true;
      bool failed = !downloadUtils.DownloadFile(FileName, true, false, "");
      // SystemEscapeFlag makes the method return false even after a successful download, and
      // nothing is marked.
      if (failed | SystemEscapeFlag)
      {
        return false;
      }
      else
      {
        // Matching on Name is case-sensitive. Each struct is copied out, changed and written back,
        // because changing the copy alone would leave the array unchanged. The INI file is not
        // touched here.
        for (int I = 0; I < Updates.Length; I++)
        {
          UpdateType Update = Updates[I];
          if (Update.Name == FileName)
          {
            MarkUpdateInstalled(ref Update);
            Updates[I] = Update;
          }
        }
        return true;
      }
    }

    /// <summary>
    /// Recounts pending updates and their total size into downloadUtils; descriptions are separated
    /// by a blank line.
    /// </summary>
    public string CreateUpdateListText()
    {

      string Text = "";
      downloadUtils.UpdateCount = 0;
      downloadUtils.TotalSize = 0;
      foreach (UpdateType Update in AvailableUpdates)
      {
        // Checked again because RecordAllUpdatesForFileName can mark AvailableUpdates entries
        // installed after loading.
        if (!Update.Installed)
        {
          if (!string.IsNullOrWhiteSpace(Text))
            Text = Text + Environment.NewLine + Environment.NewLine;
          Text += Update.Description;

          downloadUtils.UpdateCount += 1;
          downloadUtils.TotalSize += (float)Update.Size;
        }
      }

      // The fallback text is chosen by total size rather than count, so pending updates whose
      // sizes sum to zero still produce it.
      if (downloadUtils.TotalSize == 0)
      {
        Text = "There are no pending updates, use the Special File tool to download special updates.";
      }
      return Text;
    }

    public void RecordAllUpdatesForFileName(string filename)
    {
      // get the list of updates for that have not been installed for the given filename, select the file data from the most recent update

      var sortedUpdates = new List<UpdateType>(AvailableUpdates);
      // Sorting by update number in descending order makes First() the highest-numbered update,
      // whose FileDate is stamped on the file.
      sortedUpdates.Sort((a, b) => b.UpdateNumber.CompareTo(a.UpdateNumber));

      // File names are compared ignoring case, kana type and width, with null treated as empty.
      UpdateType[] updates = sortedUpdates.Where(update => (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(update.FileName ?? "", filename ?? "", System.Globalization.CompareOptions.IgnoreCase | System.Globalization.CompareOptions.IgnoreKanaType | System.Globalization.CompareOptions.IgnoreWidth) == 0) & !update.Installed).ToArray();

      if (updates.Count() > 0)
      {
        var item = updates.First();
        var path = Path.Combine(CompanyUtils.currentDirectory, filename);

        // Example: pending updates 12 and 15 for the same file take the file date of update 15,
        // and both numbers are then flagged true in the INI. SetLastWriteTime throws if the file
        // does not exist.
        File.SetLastWriteTime(path, item.FileDate);
        IniUtils.TrySetINIDate(CompanyUtils.iniFilePath, "updates", filename, item.FileDate, true);

        for (var index = 0; index < updates.Count(); index++)
        {
          var update = updates[index];
          IniUtils.TrySetINIBoolean(CompanyUtils.iniFilePath, "updates", update.UpdateNumber.ToString(), true, true);
          // Array.IndexOf uses struct field equality to find the element, and ref changes it in
          // place inside AvailableUpdates.
          MarkUpdateInstalled(ref AvailableUpdates[Array.IndexOf(AvailableUpdates, update)]);
        }
      }

    }

    private static void MarkUpdateInstalled(ref UpdateType Update)
    {
      Update.Installed = true;
    }


    /// <summary>
    /// The version is the file's last write date as two-digit year, month and day; a missing file
    /// gives an empty string.
    /// </summary>
    public string GetFileVersion(string FileName)
    {
      if (! File.Exists(FileName)) return "";

      var fileDate = File.GetLastWriteTime(FileName);

      return fileDate.ToString("yyMMdd");
    }

    /// <summary>
    /// Sends install details to the update page and returns true only if the page finishes loading
    /// within three seconds.
    /// </summary>
    public bool RegisterUpdate(string UpdatedFiles)
    {
      string Message = "https://support2.updates.example/update.asp?";
      Message += GetRegistrationInfo();
      Message = Message + "&PreviousBelsanoVersion=" + GetFileVersion(Path.Combine(CompanyUtils.currentDirectory, "belsano.exe"));
      Message = Message + "&UpdateVersion=" + UpdaterVersion();
      Message = Message + "&UpdatedFiles=" + UpdatedFiles;
      Message += GetStatistics();
      Debug.Print(Message);

      CompleteFlag = false;
      SuccessFlag = true;
      StartTime = DateTime.Now;
      webBrowser.Navigate(new Uri(Message));
      // DoEvents pumps the message queue so the WebBrowser on this thread can raise
      // DocumentCompleted; without it the loop would only time out.
      Application.DoEvents();
      while (!(CompleteFlag | DateTime.Now > StartTime.AddSeconds(3)))
        Application.DoEvents();
      SuccessFlag = SuccessFlag & CompleteFlag; // a page not loaded in time is a failure
      return SuccessFlag;
    }

    /// <summary>
    /// The INI timestamp is written before the request, so it changes even when the report fails;
    /// an exception such as a bad Uri returns false.
    /// </summary>
    public bool UpdateStatistics()
    {
      try
      {
        if (string.IsNullOrEmpty(CompanyUtils.CompanyData.Name))
        {
          CompanyUtils.CompanyData.Name = CompanyUtils.CompanyData.RegisteredName;
        }
        string section = "settings";
        string key = "statistics update";
        IniUtils.TrySetINIDate(CompanyUtils.iniFilePath, section, key, DateTime.Now, true);
        string Message = @"https://support.updates.example/statistics.asp?";
        Message += GetRegistrationInfo();
        Message += GetStatistics();
        Debug.Print(Message);
        CompleteFlag = false;
        SuccessFlag = true;
        StartTime = DateTime.Now;
        webBrowser.Navigate(new Uri(Message));
        Application.DoEvents();
        while (!(CompleteFlag | DateTime.Now > StartTime.AddSeconds(3)))
          Application.DoEvents();
        SuccessFlag = SuccessFlag & CompleteFlag; // a page not loaded in time is a failure
      }
      catch (Exception)
      {
        SuccessFlag = false;
      }
      return SuccessFlag;
    }

    /// <summary>
    /// Returns query text beginning with "&amp;". When logging is enabled, it appends each
    /// non-blank line of the INI [statistics] section as a raw query pair.
    /// </summary>
    private string GetStatistics()
    {
      string section = "settings";
      string key = "Log Statistics";

      // If logging is turned off return log=false
      if (!IniUtils.GetINIBoolean(CompanyUtils.iniFilePath, section, key, true))
      {
        return "&LogStatistics=FALSE";
      }
      else
      {
        // otherwise we need all the INI data logged
        string Message = "&LogStatistics=TRUE";

        // if there is no statistics section don't add anything, otherwise query the [statistics] data
        string Text;
        try
        {
          Text = File.ReadAllText(CompanyUtils.iniFilePath);
        }
        catch (Exception)
        {
          return Message;
        }
        if (Text.IndexOf("[statistics]") < 0)
          return Message;
        // 12 is the length of "[statistics]". Example: "[statistics]\r\nruns=5\r\n[other]" is cut
        // to "\r\nruns=5\r", trimmed to "runs=5", and yields "&LogStatistics=TRUE&runs=5".
        Text = Text.Substring(Text.IndexOf("[statistics]") + 12);
        // Text is cut at the next section header; the character before the bracket is dropped, and
        // Trim removes the rest of the line break.
        if (Text.IndexOf("[") > -1)
          Text = Text.Substring(0, Text.IndexOf("[") - 1);
        Text = Text.Trim();

        var list = new List<string>();
        var lines = Text.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
        list.AddRange(lines);
        for (var I = 0; I < list.Count; I++)
        {
          if (!string.IsNullOrWhiteSpace(list[I]))
          {
            Message = Message + "&" + list[I];
          }
        }

        return Message;
      }
    }

    /// <summary>
    /// A non-blank MESDevelopment environment variable returns true without sending anything.
    /// </summary>
    public bool RegisterSoftware(string MessageString)
    {
      if (!string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("MESDevelopment")))
      {
        return true; // dev machine, do not upload
      }
      else
      {

        if (string.IsNullOrEmpty(CompanyUtils.CompanyData.Name))
        {
          CompanyUtils.CompanyData.Name = CompanyUtils.CompanyData.RegisteredName;
        }
        // A leading "&" is added so the caller's pairs follow the registration pairs correctly.
        if (!MessageString.StartsWith("&"))
          MessageString = "&" + MessageString;
        string Message = "https://support.updates.example/register.asp?";
        Message += GetRegistrationInfo();
        Message += MessageString;
        Debug.Print(Message);
        CompleteFlag = false;
        SuccessFlag = true;
        StartTime = DateTime.Now;
        webBrowser.Navigate(new Uri(Message));
        Application.DoEvents();
        // This wait allows five seconds, while the other two reports allow three.
        while (!(CompleteFlag | DateTime.Now > StartTime.AddSeconds(5)))
          Application.DoEvents();
        SuccessFlag = SuccessFlag & CompleteFlag; // a page not loaded in time is a failure
        return SuccessFlag;
      }

    }

    /// <summary>
    /// Any completed document sets the flag; it is never cleared here.
    /// </summary>
    private void WebBrowser_DocumentCompleted(object eventSender, WebBrowserDocumentCompletedEventArgs eventArgs)
    {
      CompleteFlag = true;
    }

    /// <summary>
    /// Returns pairs without a leading "&amp;", so callers put it straight after the "?"; text
    /// fields are URL-encoded, while the code and version numbers are not.
    /// </summary>
    private string GetRegistrationInfo()
    {
      string Message = "CompanyCode=" + CompanyUtils.CompanyData.Code.ToString();
      Message = Message + "&RegisteredCompanyName=" + EncodeParameterData(CompanyUtils.CompanyData.RegisteredName);
      Message = Message + "&CompanyName=" + EncodeParameterData(CompanyUtils.CompanyData.Name);
      // The verbatim @"\\" inserts two backslash characters between the street and city.
      Message = Message + "&CompanyAddress=" + EncodeParameterData(CompanyUtils.CompanyData.Address1 + @"\\" + CompanyUtils.CompanyData.City + ", " + CompanyUtils.CompanyData.State + " " + CompanyUtils.CompanyData.Zip);
      Message = Message + "&CurrentDate=" + DateTime.Now.ToString("MM-dd-yyyy");
      // The "##.00" format always shows two decimals, so 7.5 becomes "7.50".
      Message = Message + "&Version=" + (CompanyUtils.SYSTEM_VERSION).ToString("##.00", System.Globalization.CultureInfo.InvariantCulture);
      Message = Message + "&CurrentVersion=" + (CompanyUtils.SYSTEM_VERSION).ToString("##.00", System.Globalization.CultureInfo.InvariantCulture);
      Message = Message + "&ComputerName=" + EncodeParameterData(Environment.GetEnvironmentVariable("COMPUTERNAME"));
      Message = Message + "&UserDomain=" + EncodeParameterData(Environment.GetEnvironmentVariable("USERDOMAIN"));
      Message = Message + "&UserName=" + EncodeParameterData(Environment.GetEnvironmentVariable("USERNAME"));
      Message = Message + "&BelsanoVersion=" + MESVersion();

      return Message;
    }

    private string EncodeParameterData(string Value)
    {
      return WebUtility.UrlEncode(Value);
    }

    /// <summary>
    /// Before unzipping a package whose name matches SAMPLES.PGM, DRIVERS.PGM or CLIENT.PGM,
    /// ignoring case and anywhere in the path, the matching subfolder is deleted with its contents.
    /// </summary>
    public static void InstallUpdateFile(string FileName)
    {

      if (Regex.Match(FileName, ".*SAMPLES.PGM", RegexOptions.IgnoreCase).Success)
      {
        if (Directory.Exists(Path.Combine(CompanyUtils.currentDirectory, "samples")))
        {
          Directory.Delete(Path.Combine(CompanyUtils.currentDirectory, "samples"), true);
        }
      }

      if (Regex.Match(FileName, ".*DRIVERS.PGM", RegexOptions.IgnoreCase).Success)
      {
        if (Directory.Exists(Path.Combine(CompanyUtils.currentDirectory, "drivers")))
        {
          Directory.Delete(Path.Combine(CompanyUtils.currentDirectory, "drivers"), true);
        }
      }

      if (Regex.Match(FileName, ".*CLIENT.PGM", RegexOptions.IgnoreCase).Success)
      {
        if (Directory.Exists(Path.Combine(CompanyUtils.currentDirectory, "client")))
        {
          Directory.Delete(Path.Combine(CompanyUtils.currentDirectory, "client"), true);
        }
      }

      // On failure the package is kept and only a message is shown.
      if (!FileUtils.UnZipFiles(FileName, CompanyUtils.currentDirectory))
      {
        MessageBox.Show("The installation of file " + FileName + " failed.");
      }
      else
      {
        // The package's write time is stored under its file name in the [updates] section that
        // SetUpdateInstallStatus reads by file name; the package is then deleted.
        IniUtils.TrySetINIString(CompanyUtils.iniFilePath, "updates", Path.GetFileName(FileName), File.GetLastWriteTime(FileName).ToString(), true);
        FileUtils.DeleteFile(FileName);
      }
    }

    // determine LiveUpdater.exe version
    private string UpdaterVersion()
    {
      return GetFileVersion(strFilePath);
    }

    // determine BelsaNo.exe version
    private string MESVersion()
    {
      return GetFileVersion(Path.Combine(CompanyUtils.currentDirectory, @"belsano.exe"));
    }
  }

  /// <summary>
  /// A value type, so code that changes an element must write it back or use ref, as
  /// DownloadSpecialFile and RecordAllUpdatesForFileName do.
  /// </summary>
  public struct UpdateType
  {
    /// <summary>
    /// Compared with the belsano.exe write time to treat older updates as installed.
    /// </summary>
    public DateTime CreateDate;
    /// <summary>
    /// Compared with the INI date for the file name and stamped onto the file when its updates are
    /// recorded.
    /// </summary>
    public DateTime FileDate;
    public string Name;
    public string Description;
    public string FileName;
    public int UpdateNumber;
    public short WCID;
    public double Size;
    public bool Duplicate;
    public bool Installed;
    public bool Notify;
  }
}
