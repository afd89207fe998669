/*
 * Hosts the window that the scene draws into. The SceneManager is created only in the Load
 * handler, from the window handle and the client size at that moment, so SetMouse and Render must
 * not be called before the form has loaded. SetMouse converts the screen cursor position to client
 * coordinates and passes it on, and Render advances the scene with the same fixed value on every
 * call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.D3DCompiler;
using SlimDX.DXGI;
using SlimDX.Windows;

using Buffer = SlimDX.Direct3D11.Buffer;
using SlimDX.Direct2D;
using SlimDX.DirectWrite;

using Point = System.Drawing.Point;
using Color = System.Drawing.Color;


namespace LittleBigTable
{
    public class MainForm : Form
    {
        SceneManager scene = null;
        Point formPoint;

        #region METHOD

        /// <summary>
        /// 리소스를 해제한다.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true, that is, when called through
            // Dispose() and not from the finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 폼을 초기화 한다.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.MinimumSize = new System.Drawing.Size(400, 372);
            this.Name = "MainForm";
            this.Text = "LittleBigTable";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ClientSizeChanged += new System.EventHandler(this.MainForm_ClientSizeChanged);
            this.MouseClick+=new System.Windows.Forms.MouseEventHandler(MainForm_Click);
            this.ResumeLayout(false);

        }
        #endregion
        #region Constructors and Destructors

        private System.ComponentModel.IContainer components = null;

        #endregion
        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Click(object sender, EventArgs e)
        {
        }

        #region Event Handlers

        /// <summary>
        /// 폼 로드시 인스턴스를 생성한다.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            scene = new SceneManager(this.Handle, this.ClientSize.Width, this.ClientSize.Height);
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            
        }

        void ResizeD(int width, int height)
        {
        }

        private void MainForm_ClientSizeChanged(object sender, EventArgs e)
        {
        }
        #endregion

        #region Rendering
        /// <summary>
        /// 매 프레임 마우스의 위치를 받아온다.
        /// </summary>
        public void SetMouse()
        {
            Point pt = Control.MousePosition;
        

            // Once the form is disposed, PointToClient is skipped and the last stored client
            // position is passed on instead.
            if (this.IsDisposed == false)
                formPoint = this.PointToClient(pt);

            int mouseX = formPoint.X;
            int mouseY = formPoint.Y;

            scene.SetMousePosition(mouseX, mouseY);
        }

        /// <summary>
        /// 화면을 렌더링 한다.
        /// </summary>
        internal void Render()
        {

            // The same step is passed on every call, regardless of how much real time has passed.
            scene.Render(0.01f);
           
        }
        #endregion

    }
}
