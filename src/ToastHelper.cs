/*
 * Builds each notification as a topmost tool window that stays out of the taskbar. A vertical
 * FlowLayoutPanel holds, in this order: the bold title, the top image, the message, the middle and
 * bottom images, and a button when both a button title and a link are given. Clicking the button
 * reports the opening to the hub, opens the link through the shell and closes the window. A
 * failure in either step does not stop the next one. The window is placed only after Show, once
 * its auto-sized width and height are known.
 */
namespace TorreNo
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows a pushed notification as a small window near the bottom-right corner of the screen.
    /// </summary>
    public static class ToastHelper
    {
        public static SignalRClientService SignalRService { get; set; }

        public static Form ShowToast(string notificationId, string title, string message, string topImg, string midImg,
            string botImg, string actionUrl, string buttonTitle, SignalRClientService service)
        {
            var toast = new Form
            {
                Text = "TorreNo",
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                StartPosition = FormStartPosition.Manual,
                ShowInTaskbar = false,
                TopMost = true,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                BackColor = Color.White
            };
            // A MaximumSize height of 0 leaves the height unbounded. The width of 340 fits the
            // 320-wide labels and images plus 10 pixels of padding on each side.
            var panel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                Padding = new Padding(10),
                MaximumSize = new Size(340, 0)
            };
            toast.Controls.Add(panel);

            panel.Controls.Add(new Label { Text = title, AutoSize = true, MaximumSize = new Size(320, 0), Font = new Font(toast.Font, FontStyle.Bold) });
            AddImage(panel, topImg);
            panel.Controls.Add(new Label { Text = message, AutoSize = true, MaximumSize = new Size(320, 0) });
            AddImage(panel, midImg);
            AddImage(panel, botImg);

            if (!string.IsNullOrWhiteSpace(buttonTitle) && !string.IsNullOrWhiteSpace(actionUrl))
            {
                var button = new Button { Text = buttonTitle, AutoSize = true };
                button.Click += async (s, e) =>
                {
                    try
                    {
                        // With a null service, or a hub call that fails, the link still opens; the
                        // failure is only logged.
                        if (service != null) await service.NotificationOpenedAsync(notificationId);
                    }
                    catch (Exception ex)
                    {
                        UpdateLogger.LogError("Bildirim açıldı bilgisi gönderilemedi", ex);
                    }

                    try
                    {
                        Process.Start(new ProcessStartInfo { FileName = actionUrl, UseShellExecute = true });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Link açılamadı: " + ex.Message);
                    }

                    toast.Close();
                };
                panel.Controls.Add(button);
            }

            toast.Show();
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // Example: a 1920x1040 working area and a 360x300 toast give (1920-360-10,
            // 1040-300-10) = (1550, 730).
            toast.Location = new Point(area.Right - toast.Width - 10, area.Bottom - toast.Height - 10);
            return toast;
        }

        private static void AddImage(FlowLayoutPanel panel, string imageUrl)
        {
            if (string.IsNullOrWhiteSpace(imageUrl)) return;
            var picture = new PictureBox { Size = new Size(320, 120), SizeMode = PictureBoxSizeMode.Zoom };
            // LoadAsync fetches the image without blocking the UI thread. Until the image arrives,
            // the fixed 320x120 box keeps the layout from shifting; Zoom then fits the image
            // inside the box and keeps its aspect ratio.
            picture.LoadAsync(imageUrl);
            panel.Controls.Add(picture);
        }
    }
}
