/*
 * Holds process-wide settings: file prefixes, SQLite file postfixes, folders under the entry
 * assembly's directory, and the DSM server host and port. The static constructor fills the
 * readonly fields on first use of the class. If an options file exists beside the executable, its
 * lines override the DSMServer and DSMPort defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;


namespace DataServer
{
  public static class Config
  {
    static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();



    static Config()
    {
      TestFilePrefix = "Test";
      MeasurementFilePrefix = "DataServer";

      PostFixDatabase = "sqlite";
      PostFixBatchIndexDB      = "ibi."  + PostFixDatabase;
      PostFixRawDataDB         = "raw."  + PostFixDatabase;
      PostFixProcessedDataDB   = "idf."  + PostFixDatabase;
      PostFixTempDB            = "tmp."  + PostFixDatabase;

      // Every folder is built from the entry assembly's directory with backslash separators, e.g.
      // <dir>\DataServer\measurements\index.sqlite.
      var currentPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
      IDFindexDB             = currentPath + @"\DataServer\measurements\" + @"index." + PostFixDatabase;
      MeasurementsPath       = currentPath + @"\DataServer\measurements\";
      ActiveMeasurementsPath = currentPath + @"\DataServer\measurements\active\";
      LogPath                = currentPath + @"\DataServer\logs\";

      var iviumoptionsfile = currentPath +  @"\iviumsoft.opt";
      logger.Info("Start Gartenia Data Server Manager version {0} {1}", iviumoptionsfile, File.Exists(iviumoptionsfile));
      if (File.Exists(iviumoptionsfile) == true)
      {
        // Read all the lines from the file, but store only the line containing ThriftServer. 
        var lineThriftServer = File.ReadLines(iviumoptionsfile).FirstOrDefault(line => line.Contains("ThriftServer"));
        if (lineThriftServer != null)
        {
          // Takes everything after the first '='. Without an '=', IndexOf gives -1 and the whole
          // line is kept. The value is not trimmed.
          DSMServer = lineThriftServer.Substring(lineThriftServer.IndexOf('=') + 1);
        }
        // The file is read again from the start, and the first line containing the text anywhere
        // wins.
        var lineThriftPort = File.ReadLines(iviumoptionsfile).FirstOrDefault(line => line.Contains("ThriftPort"));
        if (lineThriftPort != null)
        {
          // If the text does not parse, TryParse still writes 0 into DSMPort, replacing the 9090
          // default.
          int.TryParse(lineThriftPort.Substring(lineThriftPort.IndexOf('=') + 1), out DSMPort);
        }
      }
      logger.Info("DSMServer {0}", DSMServer);
      logger.Info("DSMPort {0}", DSMPort);
    }


    public static readonly string TestFilePrefix;
    public static readonly string MeasurementFilePrefix;

    public static readonly string MeasurementsPath;
    public static readonly string ActiveMeasurementsPath;
    public static readonly string LogPath;

    public static readonly string PostFixBatchIndexDB;
    public static readonly string PostFixRawDataDB;
    public static readonly string PostFixProcessedDataDB;
    public static readonly string PostFixTempDB;
    public static readonly string PostFixDatabase;
    public static readonly string IDFindexDB;

    /// <summary>
    /// Static field initializers run before the static constructor body, so these defaults stay
    /// when the file or its lines are missing.
    /// </summary>
    public static int    DSMPort   = 9090;
		public static string DSMServer = "localhost";

    public static string MeasurementAppendix = "";
    public static string MeasurementProject  = "";
  }
}
