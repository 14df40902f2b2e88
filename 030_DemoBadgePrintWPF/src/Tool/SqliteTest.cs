/*
 * Console diagnostics that track a SQLite database file's size around opening a connection, to
 * spot a file that is emptied on open. RunFullDiagnostic recreates a test database in the cache
 * folder and then calls TestConnectionString once per connection-string form, each opening the
 * file the previous form left. TestCurrentConnectionString runs the same kind of size check on the
 * queue database without creating it. Results go to the console; errors in the database steps are
 * logged and printed rather than rethrown.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using Demo.BadgePrint.WPF.Tool;

namespace Demo.BadgePrint.WPF.Tool
{
    public static class SqliteTest
    {
        /// <summary>
        /// The path is built by concatenation with a Windows separator, under a cache folder of the
        /// application base directory.
        /// </summary>
        private static readonly string testDbPath = AppDomain.CurrentDomain.BaseDirectory + "\\cache\\test.db";

        public static void RunFullDiagnostic()
        {
            Console.WriteLine("===============================================");
            Console.WriteLine("SQLite 数据库诊断测试");
            Console.WriteLine("===============================================\n");

            // 1. 基础信息
            Console.WriteLine("【测试1】检查环境信息");
            Console.WriteLine($"  基础目录: {AppDomain.CurrentDomain.BaseDirectory}");
            Console.WriteLine($"  测试数据库路径: {testDbPath}");
            Console.WriteLine($"  .NET Framework 版本: {Environment.Version}");
            Console.WriteLine();

            // 2. 确保目录存在
            Console.WriteLine("【测试2】清理旧文件");
            // Removing an old file first means the size after CreateFile reflects a fresh file.
            if (File.Exists(testDbPath))
            {
                File.Delete(testDbPath);
                Console.WriteLine("  ✓ 已删除旧文件");
            }

            // The cache folder must exist before the file can be created in it.
            string dir = Path.GetDirectoryName(testDbPath);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
                Console.WriteLine($"  ✓ 已创建目录: {dir}");
            }
            Console.WriteLine();

            // 3. 测试 CreateFile
            Console.WriteLine("【测试3】创建数据库文件");
            try
            {
                SQLiteConnection.CreateFile(testDbPath);
                FileInfo fi = new FileInfo(testDbPath);
                Console.WriteLine($"  ✓ 文件创建成功");
                Console.WriteLine($"  文件大小: {fi.Length} 字节");
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                Console.WriteLine($"  ❌ 创建文件失败: {ex.Message}");
                // A failure here ends the diagnostic before any connection string is tried.
                return;
            }
            Console.WriteLine();

            // 4. 测试不同连接字符串格式
            TestConnectionString($"Data Source={testDbPath}", "格式1: Data Source=path");
            // The forms run in order on one file, so once the first has created its table, later
            // forms start from a non-empty file.
            TestConnectionString($"Data Source={testDbPath};Version=3", "格式2: Data Source=path;Version=3");
            TestConnectionString($"Data Source={testDbPath};Version=3;", "格式3: Data Source=path;Version=3;（末尾分号）");
            
            // 格式4: 当前使用的格式
            TestConnectionString($"{"Data Source=" + testDbPath}", "格式4: 字符串拼接");

            Console.WriteLine("\n===============================================");
            Console.WriteLine("诊断测试完成");
            Console.WriteLine("===============================================");
        }

        /// <summary>
        /// Measures the file before opening, after opening and after closing: a fall to 0 from a
        /// non-zero size is fatal, any other shrink is a warning, anything else is normal; so 0
        /// before and 0 after still prints normal.
        /// </summary>
        private static void TestConnectionString(string connStr, string testName)
        {
            Console.WriteLine($"【测试】{testName}");
            Console.WriteLine($"  连接字符串: {connStr}");

            try
            {
                // 记录打开前的文件大小
                FileInfo fi = new FileInfo(testDbPath);
                fi.Refresh();
                long sizeBeforeOpen = fi.Length;
                Console.WriteLine($"  打开前文件大小: {sizeBeforeOpen} 字节");

                using (var conn = new SQLiteConnection(connStr))
                {
                    conn.Open();
                    Console.WriteLine($"  ✓ 连接打开成功");
                    Console.WriteLine($"  SQLite 版本: {conn.ServerVersion}");
                    Console.WriteLine($"  数据库路径: {conn.DataSource}");

                    // 立即查询文件大小（连接打开后）
                    Thread.Sleep(50);
                    // Refresh is needed because FileInfo caches Length from its first read; the 50
                    // ms pause comes before it.
                    fi.Refresh();
                    long sizeAfterOpen = fi.Length;
                    Console.WriteLine($"  打开后文件大小: {sizeAfterOpen} 字节");

                    if (sizeAfterOpen == 0 && sizeBeforeOpen > 0)
                    {
                        Console.WriteLine($"  ❌❌❌ 致命错误：文件变成 0 字节！");
                        Console.WriteLine($"  这个连接字符串格式有问题！");
                    }
                    else if (sizeAfterOpen < sizeBeforeOpen)
                    {
                        Console.WriteLine($"  ⚠️ 警告：文件变小了 ({sizeBeforeOpen} -> {sizeAfterOpen})");
                    }
                    else
                    {
                        Console.WriteLine($"  ✓✓✓ 成功：文件大小正常");
                    }

                    // 试着创建一个表
                    using (var cmd = conn.CreateCommand())
                    {
                        // IF NOT EXISTS lets every later form run this after the first has created
                        // the table.
                        cmd.CommandText = "CREATE TABLE IF NOT EXISTS test (id INTEGER PRIMARY KEY, name TEXT);";
                        cmd.ExecuteNonQuery();
                        Console.WriteLine($"  ✓ 测试表创建成功");
                    }

                    conn.Close();
                }

                // 最终检查
                fi.Refresh();
                // The verdict only checks that the closed file is non-empty.
                Console.WriteLine($"  关闭后文件大小: {fi.Length} 字节");
                Console.WriteLine($"  结论: {(fi.Length > 0 ? "✓ 正常" : "❌ 异常")}");
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                Console.WriteLine($"  ❌ 测试失败: {ex.Message}");
            }

            Console.WriteLine();
        }

        /// <summary>
        /// 测试队列数据库使用的连接字符串
        /// </summary>
        public static void TestCurrentConnectionString()
        {
            // Targets the queue database file in the cache folder; unlike RunFullDiagnostic this
            // never creates or deletes it.
            string dbPath = AppDomain.CurrentDomain.BaseDirectory + "\\cache\\uv.queue.data";
            string connStr = "Data Source=" + dbPath;

            Console.WriteLine("===============================================");
            Console.WriteLine("测试当前使用的连接字符串");
            Console.WriteLine("===============================================");
            Console.WriteLine($"数据库路径: {dbPath}");
            Console.WriteLine($"连接字符串: {connStr}");
            Console.WriteLine($"文件是否存在: {File.Exists(dbPath)}");

            // A missing file stops the test, since opening could create a new file and the size
            // check would say nothing about the existing database.
            if (!File.Exists(dbPath))
            {
                Console.WriteLine("⚠️ 数据库文件不存在，请先创建");
                return;
            }

            FileInfo fi = new FileInfo(dbPath);
            fi.Refresh();
            Console.WriteLine($"\n【打开前】文件大小: {fi.Length} 字节");

            try
            {
                using (var conn = new SQLiteConnection(connStr))
                {
                    conn.Open();
                    Console.WriteLine($"✓ 连接打开成功");

                    // Waits 100 ms, then refreshes the cached size before checking it.
                    Thread.Sleep(100);
                    fi.Refresh();
                    Console.WriteLine($"【打开后】文件大小: {fi.Length} 字节");

                    // Here any size of 0 after opening counts as the problem, whatever the size
                    // was before.
                    if (fi.Length == 0)
                    {
                        Console.WriteLine("\n❌❌❌ 发现问题：文件变成 0 字节！");
                        Console.WriteLine("可能的原因：");
                        Console.WriteLine("1. 连接字符串格式问题");
                        Console.WriteLine("2. SQLite 版本不兼容");
                        Console.WriteLine("3. 文件路径包含特殊字符");
                        Console.WriteLine("4. 文件被其他进程锁定");
                    }
                    else
                    {
                        Console.WriteLine("✓ 文件大小正常");

                        // 列出所有表
                        using (var cmd = conn.CreateCommand())
                        {
                            // Tables are listed only when the file still has content after
                            // opening.
                            cmd.CommandText = "SELECT name FROM sqlite_master WHERE type='table';";
                            using (var reader = cmd.ExecuteReader())
                            {
                                Console.WriteLine("\n数据库中的表：");
                                while (reader.Read())
                                {
                                    Console.WriteLine($"  - {reader["name"]}");
                                }
                            }
                        }
                    }

                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                Console.WriteLine($"❌ 错误: {ex.Message}");
                Console.WriteLine($"堆栈: {ex.StackTrace}");
            }

            Console.WriteLine("===============================================\n");
        }
    }
}
