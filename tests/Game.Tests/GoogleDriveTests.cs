/*
 * Checks that an image download component lists a folder's images and downloads them, and that a
 * second component given an unknown folder id logs a fetch error. The host map variable sends the
 * service's API host to the port of the server process the test starts. The finally block kills
 * that process and clears the variable so later tests see neither. RunUntilAnswered steps the
 * engine until every expected outcome has appeared.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GoogleDriveTests : EngineTest
    {
        static void RunUntilAnswered(Func<bool> condition)
        {
            // Sleeps 5 ms between engine steps so the server process can answer. The 20 second
            // limit is wall-clock time from the stopwatch, and the Assert after the loop turns a
            // timeout into a test failure instead of a hang.
            for (var watch = Stopwatch.StartNew(); !condition() && watch.Elapsed < TimeSpan.FromSeconds(20); Thread.Sleep(5))
                EngineLoop.Step(Frame);
            Assert.True(condition());
        }

        [Fact]
        public void The_folders_images_are_listed_and_downloaded_and_a_missing_folder_logs_its_error()
        {
            using var server = StartServers(out int port);
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", $"www.googleapis.com=127.0.0.1:{port}"); // the game's fixed Google host is sent there
            try
            {
                GoogleImageDownloadService service = null, missing = null;
                LoadScene("Background", () =>
                {
                    service = Add<GoogleImageDownloadService>("Backgrounds");
                    service.folderId = "backgrounds";
                    missing = Add<GoogleImageDownloadService>("Missing");
                    missing.folderId = "nowhere";
                });

                RunUntilAnswered(() => service.AvailableFiles.Count == 3 && service.DownloadedFiles.Count > 0
                    && Log.Exists(l => l.text.StartsWith("Failed to fetch images")));
                Assert.Contains(Log, l => l.text == "Image info retrieved: 3");
                // Only the textures downloaded so far are checked, because the wait asked for at
                // least one download, not all three.
                Assert.All(service.DownloadedFiles, texture => Assert.Equal((8, 8), (texture.width, texture.height)));
                Assert.Contains(service.AvailableFiles, f => f.name == "nebula-red.png" && f.mimeType == "image/png");
                Assert.Empty(missing.AvailableFiles);
            }
            finally
            {
                server.Kill();
                Environment.SetEnvironmentVariable("UNITY_HOST_MAP", null);
            }
        }
    }
}
