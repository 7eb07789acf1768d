using System.IO;

/// <summary>
/// Resource load timings. With Config.useTracer, load opens _traces.txt in the persistent path,
/// each trace appends one "name seconds" line and save closes the file; otherwise nothing is done.
/// </summary>
public class Tracer
{
    private static StreamWriter sw = null;

    public static void load()
    {
        if (Config.useTracer)
        {
            sw = new StreamWriter(Config.persistentPath + "/_traces.txt", true);
        }
    }

    public static void save()
    {
        if (sw != null)
        {
            sw.Close();
            sw = null;
        }
    }

    public static void traceResource(string name, float seconds)
    {
        if (Config.useTracer && sw != null)
        {
            sw.WriteLine(string.Format("{0} {1}", name, seconds.ToString("f3")));
            sw.Flush();
        }
    }
}
