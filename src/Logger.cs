/*
 * Writes timestamped log lines to a file in the persistent data folder when not in debug mode, and
 * sends them to the Unity console in debug mode. Warnings and errors are also sent in an HTTP
 * request, and uncaught exceptions reach logError through Unity's log event. In non-debug mode,
 * load must run before any log call because it creates the writer, and save closes it.
 */
using System;
using System.IO;
using UnityEngine;

public class Logger {
    private static readonly string path = Config.persistentPath + "/_logs.txt";
    private static FileStream fs = null;
    private static StreamWriter sw = null;
    public static void load() {
        if (!GameData.debug) {
            fs = new FileStream(path, FileMode.OpenOrCreate);
            // 4 * 1024 * 1024 is 4,194,304 bytes. A file larger than that is deleted and reopened
            // empty, so the log is trimmed only when the game starts.
            if (fs.Length > 4 * 1024 * 1024) {
                fs.Close();
                File.Delete(path);
                fs = new FileStream(path, FileMode.OpenOrCreate);
            }
            // Seeking to the end makes the new session append rather than overwrite. The blank
            // line written next separates it from the previous session.
            fs.Seek(0, SeekOrigin.End);
            sw = new StreamWriter(fs);
            sw.WriteLine();
            // Only exceptions are handled here. logError in this mode writes to the file instead
            // of calling Debug, so it does not raise this event again.
            Application.logMessageReceived += delegate (string content, string stackTrace, LogType type) {
                if (LogType.Exception == type) {
                    logError(content + "\n" + stackTrace);
                }
            };
        }
    }

    public static void save() {
        if (!GameData.debug) {
            sw.Close();
            fs.Close();
        }
    }

    public static void log(string info) {
        if (GameData.debug) {
            Debug.Log(info);
        } else {
            // Each line gets a local timestamp, and Flush pushes it to disk immediately, so the
            // entries survive a crash.
            string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            sw.WriteLine(string.Format("[{0}] {1}", time, info));
            sw.Flush();
        }
    }

    public static void logWarning(string info) {
        if (GameData.debug) {
            Debug.LogWarning(info);
        } else {
            string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string s = string.Format("[{0}] {1}", time, info);
            sw.WriteLine(s);
            sw.Flush();
            // The message is escaped, with newlines as '+', so a multi-line message and its stack
            // trace fit in one query string; the result and error callbacks do nothing.
            WebFile.loadHttpText(GameData.root, "http://logs.example/?" + Uri.EscapeDataString(s).Replace("%0A", "+"), (ret) => {

            }, (err) => {
            });
        }
    }

    public static void logError(string info) {
        if (GameData.debug) {
            Debug.LogError(info);
        } else {
            string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string s = string.Format("[{0}] {1}", time, info);
            sw.WriteLine(s);
            sw.Flush();
            WebFile.loadHttpText(GameData.root, "http://logs.example/?" + Uri.EscapeDataString(s).Replace("%0A", "+"), (ret) => {

            }, (err) => {
            });
        }
    }
}
