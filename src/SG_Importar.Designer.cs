namespace GestionRemuneraciones
{
    partial class SG_Importar
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.linkLabel_obtenerPlantilla = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.button_examinar = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txt_separador = new System.Windows.Forms.TextBox();
            this.txt_archivo = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button_cancelar = new System.Windows.Forms.Button();
            this.button_siguiente = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.linkLabel_obtenerPlantilla);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(322, 64);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "1. Complete una plantilla CSV";
            // 
            // linkLabel_obtenerPlantilla
            // 
            this.linkLabel_obtenerPlantilla.AutoSize = true;
            this.linkLabel_obtenerPlantilla.Location = new System.Drawing.Point(191, 38);
            this.linkLabel_obtenerPlantilla.Name = "linkLabel_obtenerPlantilla";
            this.linkLabel_obtenerPlantilla.Size = new System.Drawing.Size(84, 13);
            this.linkLabel_obtenerPlantilla.TabIndex = 1;
            this.linkLabel_obtenerPlantilla.TabStop = true;
            this.linkLabel_obtenerPlantilla.Text = "Obtener Plantilla";
            this.linkLabel_obtenerPlantilla.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_obtenerPlantilla_LinkClicked);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(264, 26);
            this.label1.TabIndex = 0;
            this.label1.Text = "Debe completar una plantilla CSV para importar datos, \r\nsi ya dispone de una pase al paso 2.";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.button_examinar);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.txt_separador);
            this.groupBox3.Controls.Add(this.txt_archivo);
            this.groupBox3.Location = new System.Drawing.Point(12, 82);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(322, 78);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "2. Seleccione Archivo y Hoja";
            // 
            // button_examinar
            // 
            this.button_examinar.Location = new System.Drawing.Point(208, 17);
            this.button_examinar.Name = "button_examinar";
            this.button_examinar.Size = new System.Drawing.Size(82, 23);
            this.button_examinar.TabIndex = 6;
            this.button_examinar.Text = "Examinar...";
            this.button_examinar.UseVisualStyleBackColor = true;
            this.button_examinar.Click += new System.EventHandler(this.button_examinar_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(7, 48);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(83, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Separador CSV:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(85, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Archivo de CSV:";
            // 
            // txt_separador
            // 
            this.txt_separador.Location = new System.Drawing.Point(102, 45);
            this.txt_separador.Name = "txt_separador";
            this.txt_separador.Size = new System.Drawing.Size(100, 20);
            this.txt_separador.TabIndex = 2;
            this.txt_separador.Text = ";";
            // 
            // txt_archivo
            // 
            this.txt_archivo.Location = new System.Drawing.Point(102, 19);
            this.txt_archivo.Name = "txt_archivo";
            this.txt_archivo.Size = new System.Drawing.Size(100, 20);
            this.txt_archivo.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button_cancelar);
            this.panel1.Controls.Add(this.button_siguiente);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 172);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(346, 29);
            this.panel1.TabIndex = 5;
            // 
            // button_cancelar
            // 
            this.button_cancelar.Location = new System.Drawing.Point(259, 3);
            this.button_cancelar.Name = "button_cancelar";
            this.button_cancelar.Size = new System.Drawing.Size(75, 23);
            this.button_cancelar.TabIndex = 1;
            this.button_cancelar.Text = "Cancelar";
            this.button_cancelar.UseVisualStyleBackColor = true;
            this.button_cancelar.Click += new System.EventHandler(this.button_cancelar_Click);
            // 
            // button_siguiente
            // 
            this.button_siguiente.Location = new System.Drawing.Point(178, 3);
            this.button_siguiente.Name = "button_siguiente";
            this.button_siguiente.Size = new System.Drawing.Size(75, 23);
            this.button_siguiente.TabIndex = 0;
            this.button_siguiente.Text = "Siguiente";
            this.button_siguiente.UseVisualStyleBackColor = true;
            this.button_siguiente.Click += new System.EventHandler(this.button_siguiente_Click);
            // 
            // SG_Importar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(346, 201);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SG_Importar";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Importación de datos.";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel linkLabel_obtenerPlantilla;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button button_examinar;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txt_separador;
        private System.Windows.Forms.TextBox txt_archivo;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button_cancelar;
        private System.Windows.Forms.Button button_siguiente;
    }
}
