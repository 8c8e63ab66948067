/*
 * Runs the update window. A background thread fetches the server options and checks the cache, and
 * timer1_Tick polls the flags that WebController sets: it starts the file check on another thread,
 * then starts the downloads on the window's thread. One WebClient fetches the listed files one
 * after another, each completion starting the next. When the list is done the cache is written and
 * the status becomes "Atualizado."; any failure ends the run through finish. Worker threads report
 * to the window only through status and running, which each tick copies to the label and the
 * full-check button.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Launcher_Update_L2
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Internal so the tests can read the options, the download list and the configured flag
        /// through form.WC and form.CI.
        /// </summary>
        internal WebController WC = new WebController();
        internal ConfigInformer CI = new ConfigInformer();
        private CalculeVelocity CV = new CalculeVelocity();
        /// <summary>
        /// One WebClient serves every file; the next download starts only from the completion
        /// handler, so two never overlap.
        /// </summary>
        private WebClient client = new WebClient();

        // Escrito pelas threads de atualização; o timer1 mostra na janela.
        private const string notReached = "Servidor de atualização não encontrado.";
        /// <summary>
        /// Volatile because the worker threads write it and timer1_Tick reads it on the window's
        /// thread.
        /// </summary>
        private volatile string status = "Conectando ao servidor...";
        /// <summary>
        /// Stays true until finish; while it does, the full-check button stays disabled, and the
        /// tests wait for it to turn false.
        /// </summary>
        internal volatile bool running = true;

        // Download: arquivo atual, bytes dos arquivos já baixados e do arquivo atual até o último evento.
        private int fileIndex = 0;
        /// <summary>
        /// bytesDone sums the listed sizes of finished files and bytesFile is the current file's
        /// count at its last progress event; together they drive the progress bar.
        /// </summary>
        private long bytesDone = 0;
        private long bytesFile = 0;

        public Form1()
        {
            InitializeComponent();
            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadFileCompleted += client_DownloadFileCompleted;
            // Keeps the network calls off the window's thread; IsBackground lets the process exit
            // while the thread still waits on the server.
            new Thread(startUpdate) { IsBackground = true }.Start();
        }

        // Opções iniciais e verificação do cache (fora da thread da janela).
        private void startUpdate()
        {
            WC.getMenu();
            // The text "null" marks an unreachable server; CI.configured then stays false, so the
            // links and the full check stay off.
            if (WebController.getOptions == "null")
            {
                finish(notReached);
                return;
            }
            // The options come as one string split on "{=}"; the first three are site, forum and
            // download folder, and the whole array stays in optionsCache, whose index 3 the tests
            // expect at the head of the cache file.
            WebController.optionsCache = WebController.getOptions.Split(new string[] { "{=}" }, StringSplitOptions.None);
            CI.site = WebController.optionsCache[0];
            CI.forum = WebController.optionsCache[1];
            CI.folder_download = WebController.optionsCache[2];
            CI.configured = true;
            WC.checkCacheInformation();
        }

        // Lista de arquivos conforme o tipo: system (fastupdate), full (fullcheck) ou none (lista do cache).
        private void checkFiles()
        {
            status = "Verificando arquivos...";
            if (WebController.updateType == "system")
                WC.getInformationSystem();
            else if (WebController.updateType == "full")
                WC.getInformationFiles();
            else
                WebController.theInformationFiles = ConfigInformer.systemCache;

            // An empty list is not "null": it still reaches checkingFiles, which then finds
            // nothing to fetch.
            if (WebController.theInformationFiles == "null")
            {
                finish(notReached);
                return;
            }
            WC.checkingFiles();
        }

        private void finish(string text)
        {
            status = text;
            running = false;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (WebController.htmldocument_set && textBoxNews.Text == "")
            {
                // Tags are removed before entities are decoded, so an encoded "&lt;" survives as a
                // literal "<" instead of being stripped; the box is filled once, while still
                // empty.
                string text = WebUtility.HtmlDecode(Regex.Replace(WebController.htmldocument, "<[^>]*>", ""));
                textBoxNews.Text = Regex.Replace(text, "\r?\n", Environment.NewLine).Trim();
            }

            if (WebController.informationChecked)
            {
                // Cleared before the thread starts so the next tick does not start a second check.
                WebController.informationChecked = false;
                new Thread(checkFiles) { IsBackground = true }.Start();
            }

            if (WC.checkingFinish)
            {
                WC.checkingFinish = false;
                // Started from the window's thread, so WebClient raises its progress and
                // completion events there and they may touch the controls directly.
                downloadNext();
            }

            labelStatus.Text = status;
            buttonFullCheck.Enabled = CI.configured && !running;
        }

        private void downloadNext()
        {
            if (fileIndex < WC.filesDownload.Count)
            {
                FileInformation file = (FileInformation)WC.filesDownload[fileIndex];
                // file.name is relative, so files land under the current directory; a bare name
                // such as "Readme.txt" gives "" and needs no folder.
                string folder = Path.GetDirectoryName(file.name);
                if (folder != "")
                    Directory.CreateDirectory(folder);
                // Reset so the first progress event of this file measures its chunk from zero.
                bytesFile = 0;
                status = "Baixando " + file.name + " (" + (fileIndex + 1) + "/" + WC.filesDownload.Count + ")";
                client.DownloadFileAsync(new Uri(WebController.linkUpdate + CI.folder_download + "/" + file.name), file.name);
                return;
            }
            // Reached directly when the list is empty, so a run with nothing to fetch still writes
            // the cache and ends as updated.
            CI.cacheCreate();
            progressBar1.Value = 100;
            finish("Atualizado.");
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // BytesReceived counts from the start of the file, so the difference from the last
            // event is the new chunk passed to the speed calculator.
            CV.calcule(e.BytesReceived - bytesFile);
            bytesFile = e.BytesReceived;
            labelVelocity.Text = CV.getVelocity();
            if (WC.totalDownload > 0)
                progressBar1.Value = (int)Math.Min(100, (bytesDone + bytesFile) * 100 / WC.totalDownload);
        }

        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // fileIndex still names the file just finished; it advances only after the times and
            // sizes are recorded.
            FileInformation file = (FileInformation)WC.filesDownload[fileIndex];
            if (e.Error != null)
            {
                // Returning here leaves fileIndex where it was and starts no further file, so the
                // run stops at the failed one.
                finish("Erro ao baixar " + file.name + ": " + e.Error.Message);
                return;
            }
            // Both times are set to the server's date, so a later comparison against the list
            // matches this file.
            File.SetCreationTimeUtc(file.name, WebController.ConvertToDate(file.dateWrite));
            File.SetLastWriteTimeUtc(file.name, WebController.ConvertToDate(file.dateWrite));
            // The listed size, not the bytes received, is added, keeping the running total
            // consistent with totalDownload.
            bytesDone += (long)file.tamanho;
            fileIndex++;
            downloadNext();
        }

        private void buttonFullCheck_Click(object sender, EventArgs e)
        {
            // Set first so the next tick keeps the button disabled, and the counters are cleared
            // so the new run counts progress from zero.
            running = true;
            WC.filesDownload.Clear();
            WC.totalDownload = 0;
            fileIndex = 0;
            bytesDone = 0;
            progressBar1.Value = 0;
            WebController.informationCheckedUpdate("full");
        }

        private void buttonSite_Click(object sender, EventArgs e)
        {
            openLink(CI.site);
        }

        private void buttonForum_Click(object sender, EventArgs e)
        {
            openLink(CI.forum);
        }

        private void openLink(string link)
        {
            // Before the options arrive, site and forum hold no address, so clicks are ignored.
            if (!CI.configured)
                return;
            try
            {
                Process.Start(link);
            }
            catch (Win32Exception)
            {
                // Only the status reports the failure; the run state is left as it was.
                status = "Não foi possível abrir " + link;
            }
        }
    }
}
