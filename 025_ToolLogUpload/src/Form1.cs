using System;
using System.Drawing;
using System.Windows.Forms;

namespace Tool.LogUpload;

/// <summary>
/// The window Main runs without arguments: paste an error record (the same JSON the command line takes,
/// not Base64) and upload it through BusinessLogService.
/// </summary>
public class Form1 : Form
{
    private Label labelJson;
    private TextBox txtJson;
    private Button btnUpload;
    private Label lblResult;

    public Form1()
    {
        InitializeComponent();
    }

    private void btnUpload_Click(object? sender, EventArgs e)
    {
        try
        {
            bool result = BusinessLogService.UploadErrorLogFromJson(txtJson.Text);
            lblResult.ForeColor = result ? Color.Green : Color.Red;
            lblResult.Text = result ? "SUCCESS: 日志上传成功" : "上传失败: 不是有效的错误日志 JSON";
        }
        catch (Exception ex)
        {
            lblResult.ForeColor = Color.Red;
            lblResult.Text = "上传失败: " + ex.Message;
        }
    }

    private void InitializeComponent()
    {
        labelJson = new Label { Text = "错误日志 JSON:", Dock = DockStyle.Top, Height = 24 };
        txtJson = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
        btnUpload = new Button { Text = "上传", Dock = DockStyle.Bottom, Height = 36 };
        lblResult = new Label { Dock = DockStyle.Bottom, Height = 28, TextAlign = ContentAlignment.MiddleLeft };
        btnUpload.Click += btnUpload_Click;

        Text = "Serilog 日志上传工具";
        ClientSize = new Size(640, 420);
        StartPosition = FormStartPosition.CenterScreen;
        // Fill is added first so that it takes only the space the docked bars leave.
        Controls.Add(txtJson);
        Controls.Add(labelJson);
        Controls.Add(btnUpload);
        Controls.Add(lblResult);
    }
}
