/*
 * Prints or previews salary settlement slips on half-letter paper, one page per row of a string
 * table whose columns hold an employee's identity, earnings, deductions and notes. A caller passes
 * the table and page texts to Click_en_imprimir or Click_en_vista_peeliminar, which store them in
 * fields and then print or open a preview. For each page, printDoc_PrintPage draws the header box,
 * the body box and the footer box in that order, and places each one below the rectangle the
 * previous one returns. All three sections read the same current row index. BeginPrint resets that
 * index to 0, and the footer advances it at the end of every page, where it also decides whether
 * another page follows.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;


namespace GestionRemuneraciones
{
    /// <summary>
    /// The draw methods read all job data from instance fields at render time, so a later call to
    /// either entry method changes what any later render of this document shows.
    /// </summary>
    class PrintColilla
    {
        /// <summary>
        /// This one document serves both printing and preview, and the constructor wires its
        /// handlers once, so every render of it runs through printDoc_PrintPage.
        /// </summary>
        PrintDocument printDoc = new PrintDocument();
        PageSettings pgSettings = new PageSettings();
        /// <summary>
        /// PaperSize dimensions are in hundredths of an inch, so this sheet is 8.5 by 5.5 inches.
        /// </summary>
        PaperSize tamanoPapel = new PaperSize("Media Carta", 850, 550);
        /// <summary>
        /// This is the main font; its height, taken once in the constructor, is the line step for
        /// every section.
        /// </summary>
        Font printFont = new Font("Microsoft Sans Serif", 10);
        Font fuenteChica = new Font("Microsoft Sans Serif", 8);
        Font fuenteMuyChica = new Font("Microsoft Sans Serif", 7);
        /// <summary>
        /// PosicionY is a shared vertical cursor: each section resets it to its own box top and
        /// advances it by altoLetra per text line, so its value does not carry from one section to
        /// the next.
        /// </summary>
        float PosicionY, altoLetra;

        string enc_empresa, enc_rut_empresa;
        /// <summary>
        /// The employee code, name and RUT are refilled from columns 0 to 2 of the current row on
        /// every page, while month and year come from the caller.
        /// </summary>
        string enc_codigo_empleado, enc_nombre_empleado, enc_rut_empleado, enc_mes, enc_anio;
        /// <summary>
        /// The cue_ fields hold one row's body values and are reloaded for every page in
        /// printCuerpo.
        /// </summary>
        string cue_monto_sueldo_base, cue_nro_dias_no_trabajados, cue_monto_dias_no_trabajdos, cue_monto_total_sueldo;
        string cue_nro_horas_extra, cue_monto_horas_extra, cue_monto_bonificacion, cue_monto_aguinaldo_18sep;
        string cue_monto_total_ganado, cue_monto_viatico, cue_monto_asig_familiar, cue_monto_asig_familiar_retro;
        string cue_monto_bono_ley18279, cue_monto_movilizacion, cue_monto_total_haberes;
        string cue_porcentaje_afp, cue_nombre_afp, cue_monto_afp, cue_monto_cotiz_voluntaria;
        string cue_nombre_isapre, cue_monto_isapre, cue_monto_cta_ahorro;
        string cue_monto_imp_unico_trabajador, cue_monto_otros_descuentos;
        string cue_monto_descuentos_legales, cue_monto_total_liquido;
        string cue_monto_anticipos, cue_monto_reten_judicial, cue_monto_creditos;
        string cue_monto_total_descuentos, cue_monto_a_pagar;
        /// <summary>
        /// cue_numero_bono_ley is caller text appended to the BONO LEY label; cue_descto_celular
        /// comes from column 39 of the row.
        /// </summary>
        string cue_descto_celular, cue_numero_bono_ley;
        string pie_ciudad, pie_fecha, pie_empresa;
        /// <summary>
        /// contador is the 0-based row being printed, nro_hoja is the 1-based page number, and
        /// cantidad_registros is the row count taken from the table's first dimension.
        /// </summary>
        int contador, cantidad_registros, nro_hoja;
        /// <summary>
        /// Each row is one slip: column 0 is the code, 1 the name, 2 the RUT, 3 to 33 the body
        /// values, 34 the supervisor, 35 the right-aligned header text, 36 the note, 37 the
        /// card-payment text, 38 the bonus label selector and 39 the phone discount.
        /// </summary>
        string[,] datos_cuerpo;

        /// <summary>
        /// In the code shown, this is only used as the owner window of the preview.
        /// </summary>
        ColillaSueldo colillaSueldo;
        
        /// <summary>
        /// Wires the page and begin-print handlers and measures the line height once. Margins are
        /// in hundredths of an inch, so the drawing area is inset 0.6 inch at the sides and 0.4
        /// inch at the top and bottom.
        /// </summary>
        public PrintColilla(ColillaSueldo colillaSueldo)
        {
            pgSettings.PaperSize = tamanoPapel;
            pgSettings.Margins.Top = 40;
            pgSettings.Margins.Left = 60;
            pgSettings.Margins.Right = 60;
            pgSettings.Margins.Bottom = 40;
            printDoc.PrintPage += new PrintPageEventHandler(printDoc_PrintPage);
            this.printDoc.BeginPrint += new PrintEventHandler(this.printDoc_BeginPrint);
            // GetHeight without a Graphics gives one fixed line height, which is reused unchanged
            // for both printer and preview pages.
            altoLetra = printFont.GetHeight();
            this.colillaSueldo = colillaSueldo;
        }

        /// <summary>
        /// This runs at the start of each print or preview render, so every render begins at row 0
        /// and page 1. Without it, a second render would start past the last row.
        /// </summary>
        private void printDoc_BeginPrint(object sender, EventArgs e)
        {
            contador = 0;
            nro_hoja = 1;
        }

        private void printDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            // On the printer the page is drawn in points scaled by 0.72 (72 points are 100 display units), so
            // Mono places text where Windows does; the preview keeps the default units.
            if (!printDoc.PrintController.IsPreview)
            {
                e.Graphics.PageUnit = GraphicsUnit.Point;
                e.Graphics.ScaleTransform(0.72f, 0.72f);
            }
            // Each section returns its box so the next one starts 20 units below it. The footer
            // must run last because it advances the row index.
            Rectangle rectEnc = printEncabezado(sender, e);
            Rectangle rectCuer = printCuerpo(sender, e, rectEnc);
            printPiedePagina(sender, e, rectCuer);
        }

        /// <summary>
        /// Stores the job data, applies the half-letter page settings and prints right away. Any
        /// exception, including one from a null table at GetLength, is shown in a message box
        /// instead of reaching the caller.
        /// </summary>
        public void Click_en_imprimir(object sender, EventArgs e, 
            string enc_empresa, string enc_rut_empresa, string enc_mes, string enc_anio,
            string pie_ciudad, string pie_fecha, string pie_empresa, string[,]datos, string numero_bono_ley)
        {
            try
            {
                this.enc_empresa = enc_empresa;
                this.enc_rut_empresa = enc_rut_empresa;
                this.enc_mes = enc_mes;
                this.enc_anio = enc_anio;

                this.datos_cuerpo = datos;
                // One page is printed per row, so a table with 3 rows yields pages for rows 0, 1
                // and 2.
                this.cantidad_registros = datos.GetLength(0);

                this.cue_numero_bono_ley = numero_bono_ley;

                this.pie_ciudad = pie_ciudad;
                this.pie_fecha = pie_fecha;
                this.pie_empresa = pie_empresa;
                // Assigned before Print so the paper size and margins apply to every page.
                this.printDoc.DefaultPageSettings = this.pgSettings;
                this.printDoc.DocumentName = "Colilla de Sueldo";
                // Print raises BeginPrint and then PrintPage repeatedly before it returns, so
                // every field set above must be in place before this call.
                this.printDoc.Print();
            }
            catch (Exception error)
            {
                // printDoc's printer settings are never changed here, so printing goes to the
                // default printer, which is what the message asks the user to set.
                MessageBox.Show(error.Message + "\nPruebe establecer la impresora deseada como\npredeterminada e intentelo nuevamente",
                        "Error de controlador", 
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Same as Click_en_imprimir, except that the document is shown in a non-modal preview
        /// owned by colillaSueldo. Exceptions from the preview are not caught here.
        /// </summary>
        public void Click_en_vista_peeliminar(object sender, EventArgs e,
            string enc_empresa, string enc_rut_empresa, string enc_mes, string enc_anio,
            string pie_ciudad, string pie_fecha, string pie_empresa, string[,] datos, string numero_bono_ley)
        {
            this.enc_empresa = enc_empresa;
            this.enc_rut_empresa = enc_rut_empresa;
            this.enc_mes = enc_mes;
            this.enc_anio = enc_anio;

            this.datos_cuerpo = datos;
            this.cantidad_registros = datos.GetLength(0);

            this.cue_numero_bono_ley = numero_bono_ley;

            this.pie_ciudad = pie_ciudad;
            this.pie_fecha = pie_fecha;
            this.pie_empresa = pie_empresa;

            // A new dialog is made on each call; it shares printDoc, so its pages come from the
            // same handlers and fields.
            PrintPreviewDialog print_preview = new PrintPreviewDialog();            
            this.printDoc.DefaultPageSettings = this.pgSettings;
            print_preview.Document = this.printDoc;
            this.printDoc.DocumentName = "Colilla de Sueldo";
            print_preview.ClientSize = new Size(800, 600);
            // Show returns at once. The dialog renders the document itself, and that render raises
            // BeginPrint, which resets the row counter.
            print_preview.Show(this.colillaSueldo);
        }

        /// <summary>
        /// Draws the header box. The first line holds the company and period, the second the
        /// company RUT and the centred title, the third the employee, and the fourth the supervisor
        /// and the column 35 text. It returns the box so the body can sit below it.
        /// </summary>
        public Rectangle printEncabezado(object sender, PrintPageEventArgs e)
        {
            int xLeftMargin = e.MarginBounds.Left;
            int yTopMargin = e.MarginBounds.Top;
            int xRightMargin = e.MarginBounds.Right - 5;

            //Dibujar recuadro del encabezado
            Rectangle rectEnc = new Rectangle(xLeftMargin, yTopMargin, (xRightMargin - xLeftMargin), ((int)(altoLetra*4) +5));
            e.Graphics.DrawRectangle(Pens.Black, rectEnc);

            //Detalle         
            float centroPag = xLeftMargin + (rectEnc.Right - rectEnc.Left) * 0.5f;
            using StringFormat format_centrado = new StringFormat();
            using StringFormat format_izq = new StringFormat();
            using StringFormat format_der = new StringFormat();

            format_centrado.Alignment = StringAlignment.Center;
            format_izq.Alignment = StringAlignment.Near;
            format_der.Alignment = StringAlignment.Far;

            PosicionY = rectEnc.Top;            

            using Font fuenteNegrita = new Font(this.printFont.Name, this.printFont.Size, FontStyle.Bold);

            // Both strings share the box's first line, one left-aligned and one right-aligned by
            // its StringFormat.
            e.Graphics.DrawString("" + this.enc_empresa, this.printFont, Brushes.Black, rectEnc, format_izq);
            e.Graphics.DrawString("MES: " + this.enc_mes + "     AÑO: " + this.enc_anio, this.printFont, Brushes.Black, rectEnc, format_der);
            PosicionY += altoLetra;

            e.Graphics.DrawString("RUT: " + this.enc_rut_empresa,
                this.printFont, Brushes.Black, xLeftMargin, PosicionY);

            string colilla = "LIQUIDACION DE REMUNERACIONES";
            // The title is centred by estimate, taking half its width as 0.27 line heights per
            // character. The 29-character text therefore starts 7.83 line heights left of
            // centroPag.
            e.Graphics.DrawString(colilla,
                fuenteNegrita, Brushes.Black, centroPag - colilla.Length * altoLetra * 0.27f, PosicionY);
            PosicionY += altoLetra;

            // Starting these at null means that if column 34 cannot be read, the supervisor line
            // shows only its label.
            string supervisor=null, vencimiento=null;

            // Columns 34 and 35 are read in this block, so every row needs at least 36 columns, or
            // the header keeps stale values. A null cell is read as "".
            try
            {
                this.enc_codigo_empleado = this.datos_cuerpo[this.contador, 0] ?? "";
                this.enc_nombre_empleado = this.datos_cuerpo[this.contador, 1] ?? "";
                this.enc_rut_empleado = this.datos_cuerpo[this.contador, 2] ?? "";
                supervisor = this.datos_cuerpo[this.contador, 34] ?? "";
                vencimiento = this.datos_cuerpo[this.contador, 35] ?? "";
            }
            catch
            {
            }
            e.Graphics.DrawString("" + this.enc_codigo_empleado + "  Sr(a). " + this.enc_nombre_empleado, this.printFont, Brushes.Black, xLeftMargin, PosicionY);
            // The employee RUT starts a fixed 120 units left of the header's right edge, on the
            // same line as the name.
            e.Graphics.DrawString("RUT: " + this.enc_rut_empleado, this.printFont, Brushes.Black, xRightMargin - 120, PosicionY);
            PosicionY += altoLetra;

            // This area is one line tall and 2 units below the third line, inside the header box.
            Rectangle rectVenc = new Rectangle(xLeftMargin, (int)(PosicionY+2) , (xRightMargin - xLeftMargin), (int)altoLetra);
            e.Graphics.DrawString("Supervisor: " + supervisor, 
                fuenteMuyChica, Brushes.Black, rectVenc, format_izq);
            e.Graphics.DrawString(vencimiento, 
                 printFont, Brushes.Black, rectVenc, format_der);

            return rectEnc;
        }

        /// <summary>
        /// Draws the body box for the current row, with earnings on the left, deductions in the
        /// middle and the amount to pay at the right. Rows sit at fixed offsets from the box top,
        /// so a hidden line leaves a gap rather than shifting later lines up.
        /// </summary>
        public Rectangle printCuerpo(object sender, PrintPageEventArgs e, Rectangle rectanguloEnc)
        {
            int xLeftMargin = e.MarginBounds.Left;
            int yTopMargin = rectanguloEnc.Bottom + 20;
            int xRightMargin = e.MarginBounds.Right - 5;

            //Recuadro del cuerpo
            Rectangle rectCuerpo = new Rectangle(xLeftMargin, yTopMargin, (xRightMargin - xLeftMargin), (int)altoLetra * 16);
            // Offsets from the left margin are: labels at 37, earning amounts at 212, the first
            // divider and pension percent at 292, deduction labels at 343, deduction amounts at
            // 511, and the second divider with A PAGAR at 584. Day and hour counts go in the
            // 37-unit gap left of posX.
            float posX = xLeftMargin + 37f;
            float posL = posX + 175.0f;
            float posC = posL + 80f;
            float posD = posC + 51f;
            float posF = posD + 168f;
            float posJ = posF + 73f;

            e.Graphics.DrawRectangle(Pens.Black, rectCuerpo);

            // The two dividers split the earnings, deductions and amount-to-pay columns.
            e.Graphics.DrawLine(Pens.Black, posC, rectCuerpo.Top, posC, rectCuerpo.Bottom);
            e.Graphics.DrawLine(Pens.Black, posJ, rectCuerpo.Top, posJ, rectCuerpo.Bottom);


            PosicionY = rectCuerpo.Top;

            // All values for one page are read before anything is drawn, and column 39 is the
            // highest index. A row with fewer than 40 columns throws before the first DrawString,
            // so the whole body stays blank inside its box; a null cell is read as "".
            try
            {
                this.cue_monto_sueldo_base = this.datos_cuerpo[this.contador, 3] ?? "";
                this.cue_nro_dias_no_trabajados = this.datos_cuerpo[this.contador, 4] ?? "";
                this.cue_monto_dias_no_trabajdos = this.datos_cuerpo[this.contador, 5] ?? "";
                this.cue_monto_total_sueldo = this.datos_cuerpo[this.contador, 6] ?? "";
                this.cue_nro_horas_extra = this.datos_cuerpo[this.contador, 7] ?? "";
                this.cue_monto_horas_extra = this.datos_cuerpo[this.contador, 8] ?? "";
                this.cue_monto_bonificacion = this.datos_cuerpo[this.contador, 9] ?? "";
                this.cue_monto_aguinaldo_18sep = this.datos_cuerpo[this.contador, 10] ?? "";
                this.cue_monto_total_ganado = this.datos_cuerpo[this.contador, 11] ?? "";
                this.cue_monto_viatico = this.datos_cuerpo[this.contador, 12] ?? "";
                this.cue_monto_asig_familiar = this.datos_cuerpo[this.contador, 13] ?? "";
                this.cue_monto_asig_familiar_retro = this.datos_cuerpo[this.contador, 14] ?? "";
                this.cue_monto_bono_ley18279 = this.datos_cuerpo[this.contador, 15] ?? "";
                this.cue_monto_movilizacion = this.datos_cuerpo[this.contador, 16] ?? "";
                this.cue_monto_total_haberes = this.datos_cuerpo[this.contador, 17] ?? "";
                this.cue_porcentaje_afp = this.datos_cuerpo[this.contador, 18] ?? "";
                // The pension fund and health insurer names are uppercased; all other values print
                // as given.
                this.cue_nombre_afp = (this.datos_cuerpo[this.contador, 19] ?? "").ToUpper();
                this.cue_monto_afp = this.datos_cuerpo[this.contador, 20] ?? "";
                this.cue_monto_cotiz_voluntaria = this.datos_cuerpo[this.contador, 21] ?? "";
                this.cue_nombre_isapre = (this.datos_cuerpo[this.contador, 22] ?? "").ToUpper();
                this.cue_monto_isapre = this.datos_cuerpo[this.contador, 23] ?? "";
                this.cue_monto_cta_ahorro = this.datos_cuerpo[this.contador, 24] ?? "";
                this.cue_monto_imp_unico_trabajador = this.datos_cuerpo[this.contador, 25] ?? "";
                this.cue_monto_otros_descuentos = this.datos_cuerpo[this.contador, 26] ?? "";
                this.cue_monto_descuentos_legales = this.datos_cuerpo[this.contador, 27] ?? "";
                this.cue_monto_total_liquido = this.datos_cuerpo[this.contador, 28] ?? "";
                this.cue_monto_anticipos = this.datos_cuerpo[this.contador, 29] ?? "";
                this.cue_monto_reten_judicial = this.datos_cuerpo[this.contador, 30] ?? "";
                this.cue_monto_creditos = this.datos_cuerpo[this.contador, 31] ?? "";
                this.cue_monto_total_descuentos = this.datos_cuerpo[this.contador, 32] ?? "";
                this.cue_monto_a_pagar = this.datos_cuerpo[this.contador, 33] ?? "";
                this.cue_descto_celular = this.datos_cuerpo[this.contador, 39] ?? "";

            
                // Optional lines are hidden by string comparison only: an amount of "0" or ""
                // hides the line, while text such as "0.00" or " 0" is still printed.
                if (!this.cue_monto_sueldo_base.Equals("0")
                    && !this.cue_monto_sueldo_base.Equals(""))
                {
                    e.Graphics.DrawString("SUELDO BASE", this.printFont, Brushes.Black, posX, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_sueldo_base, this.printFont, Brushes.Black, posL, PosicionY);
                }
                // The pension line is drawn unconditionally, so empty values still show "%" and "$
                // ".
                e.Graphics.DrawString(this.cue_porcentaje_afp + "%", this.printFont, Brushes.Black, posC, PosicionY);
                e.Graphics.DrawString(this.cue_nombre_afp, this.printFont, Brushes.Black, posD, PosicionY);
                e.Graphics.DrawString("$ " + this.cue_monto_afp, this.printFont, Brushes.Black, posF, PosicionY);
                PosicionY += altoLetra;

                // The day count at the far left is printed only together with its amount. When the
                // amount is hidden, the count is hidden too, even if it is nonzero.
                if (!this.cue_monto_dias_no_trabajdos.Equals("0")
                    && !this.cue_monto_dias_no_trabajdos.Equals(""))
                {
                    e.Graphics.DrawString("" + this.cue_nro_dias_no_trabajados, this.printFont, Brushes.Black, xLeftMargin, PosicionY);
                    e.Graphics.DrawString("DIAS NO TRABAJADOS", this.printFont, Brushes.Black, posX, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_dias_no_trabajdos, this.printFont, Brushes.Black, posL, PosicionY);
                }

                if (!this.cue_monto_cotiz_voluntaria.Equals("0")
                    && !this.cue_monto_cotiz_voluntaria.Equals(""))
                {
                    e.Graphics.DrawString("COTIZACION VOLUNT.", this.printFont, Brushes.Black, posD, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_cotiz_voluntaria, this.printFont, Brushes.Black, posF, PosicionY);
                }

                // The advance sits outside both conditions, so the row keeps its slot even when
                // both sides are hidden.
                PosicionY += altoLetra;


                if (!this.cue_monto_total_sueldo.Equals("0")
                    && !this.cue_monto_total_sueldo.Equals(""))
                {
                    e.Graphics.DrawString("TOTAL SUELDO", this.printFont, Brushes.Black, posX, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_total_sueldo, this.printFont, Brushes.Black, posL, PosicionY);
                }
                // Like the pension line, the health insurer line always prints.
                e.Graphics.DrawString(this.cue_nombre_isapre, this.printFont, Brushes.Black, posD, PosicionY);
                e.Graphics.DrawString("$ " + this.cue_monto_isapre, this.printFont, Brushes.Black, posF, PosicionY);
                PosicionY += altoLetra;

                if (!this.cue_monto_cta_ahorro.Equals("0")
                    && !this.cue_monto_cta_ahorro.Equals(""))
                {
                    e.Graphics.DrawString("MONTO CTA AHORRO", this.printFont, Brushes.Black, posD, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_cta_ahorro, this.printFont, Brushes.Black, posF, PosicionY);
                }
                PosicionY += altoLetra;

                if (!this.cue_monto_horas_extra.Equals("0")
                    && !this.cue_monto_horas_extra.Equals(""))
                {
                    e.Graphics.DrawString("" + this.cue_nro_horas_extra, this.printFont, Brushes.Black, xLeftMargin, PosicionY);
                    e.Graphics.DrawString("HORAS EXTRAORDINAR", this.printFont, Brushes.Black, posX, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_horas_extra, this.printFont, Brushes.Black, posL, PosicionY);
                }

                if (!this.cue_monto_imp_unico_trabajador.Equals("0")
                    && !this.cue_monto_imp_unico_trabajador.Equals(""))
                {
                    e.Graphics.DrawString("IMPUESTO UNICO TRAB.", this.printFont, Brushes.Black, posD, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_imp_unico_trabajador, this.printFont, Brushes.Black, posF, PosicionY);
                }

                PosicionY += altoLetra;


                if (!this.cue_monto_bonificacion.Equals("0") &&
                    !this.cue_monto_bonificacion.Equals(""))
                {
                    e.Graphics.DrawString("BONIFICACION", this.printFont, Brushes.Black, posX, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_bonificacion, this.printFont, Brushes.Black, posL, PosicionY);
                }
                if (!this.cue_monto_otros_descuentos.Equals("0") &&
                    !this.cue_monto_otros_descuentos.Equals(""))
                {
                    e.Graphics.DrawString("OTROS DESCUENTOS", this.printFont, Brushes.Black, posD, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_otros_descuentos, this.printFont, Brushes.Black, posF, PosicionY);
                }
                PosicionY += altoLetra;

                if (!this.cue_monto_aguinaldo_18sep.Equals("0")
                    && !this.cue_monto_aguinaldo_18sep.Equals(""))
                {
                    // Column 38 picks the label: exactly "0" gives AGUINALDO, and anything else,
                    // including a null cell, gives GRATIFICACIÓN.
                    if ((this.datos_cuerpo[this.contador, 38] ?? "").Equals("0"))
                    {
                        e.Graphics.DrawString("AGUINALDO", this.printFont, Brushes.Black, posX, PosicionY);
                    }
                    else
                    {
                        e.Graphics.DrawString("GRATIFICACIÓN", this.printFont, Brushes.Black, posX, PosicionY);
                    }
                    e.Graphics.DrawString("$ " + this.cue_monto_aguinaldo_18sep, this.printFont, Brushes.Black, posL, PosicionY);
                }
                // Legal deductions are always printed, even when zero.
                e.Graphics.DrawString("DESCUENTOS LEGALES", this.printFont, Brushes.Black, posD, PosicionY);
                e.Graphics.DrawString("$ " + this.cue_monto_descuentos_legales, this.printFont, Brushes.Black, posF, PosicionY);
                // Two line steps leave a blank row before the first totals row, which lands 8 line
                // heights below the box top.
                PosicionY +=  2.0f*altoLetra;

                // These totals are always drawn, whatever their values.
                e.Graphics.DrawString("TOTAL GANADO", this.printFont, Brushes.Black, posX, PosicionY);
                e.Graphics.DrawString("$ " + this.cue_monto_total_ganado, this.printFont, Brushes.Black, posL, PosicionY);
                e.Graphics.DrawString("TOTAL LIQUIDO", this.printFont, Brushes.Black, posD, PosicionY);
                e.Graphics.DrawString("$ " + this.cue_monto_total_liquido, this.printFont, Brushes.Black, posF, PosicionY);
                PosicionY += altoLetra;

                if (!this.cue_monto_viatico.Equals("0")
                    && !this.cue_monto_viatico.Equals(""))
                {
                    e.Graphics.DrawString("VIATICO", this.printFont, Brushes.Black, posX, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_viatico, this.printFont, Brushes.Black, posL, PosicionY);
                }
                
                PosicionY += altoLetra;

                if (!this.cue_monto_asig_familiar.Equals("0")
                    && !this.cue_monto_asig_familiar.Equals(""))
                {
                    e.Graphics.DrawString("ASIGNACION FAMILIAR", this.printFont, Brushes.Black, posX, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_asig_familiar, this.printFont, Brushes.Black, posL, PosicionY);
                }
                if (!this.cue_monto_anticipos.Equals("0") &&
                    !this.cue_monto_anticipos.Equals(""))
                {
                    e.Graphics.DrawString("ANTICIPOS", this.printFont, Brushes.Black, posD, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_anticipos, this.printFont, Brushes.Black, posF, PosicionY);
                }
                PosicionY += altoLetra;

                if (!this.cue_monto_asig_familiar_retro.Equals("0")
                    && !this.cue_monto_asig_familiar_retro.Equals(""))
                {
                    e.Graphics.DrawString("ASIG. FAMILIAR RETRO.", this.printFont, Brushes.Black, posX, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_asig_familiar_retro, this.printFont, Brushes.Black, posL, PosicionY);
                }

                if (!this.cue_descto_celular.Equals("0")
                    && !this.cue_descto_celular.Equals(""))
                {
                    e.Graphics.DrawString("DESCUENTO CELULAR", this.printFont, Brushes.Black, posD, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_descto_celular, this.printFont, Brushes.Black, posF, PosicionY);
                }

                PosicionY += altoLetra;

                if (!this.cue_monto_bono_ley18279.Equals("0")
                    && !this.cue_monto_bono_ley18279.Equals(""))
                {
                    // The law number comes from the caller's argument, not from the table, so it
                    // is the same on every page of a job.
                    e.Graphics.DrawString("BONO LEY " + this.cue_numero_bono_ley, this.printFont, Brushes.Black, posX, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_bono_ley18279, this.printFont, Brushes.Black, posL, PosicionY);
                }
                PosicionY += altoLetra;

                if (!this.cue_monto_movilizacion.Equals("0")
                    && !this.cue_monto_movilizacion.Equals(""))
                {
                    e.Graphics.DrawString("MOVILIZACION", this.printFont, Brushes.Black, posX, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_movilizacion, this.printFont, Brushes.Black, posL, PosicionY);
                }
                if (!this.cue_monto_creditos.Equals("0") &&
                    !this.cue_monto_creditos.Equals(""))
                {
                    e.Graphics.DrawString("CREDITOS", this.printFont, Brushes.Black, posD, PosicionY);
                    e.Graphics.DrawString("$ " + this.cue_monto_creditos, this.printFont, Brushes.Black, posF, PosicionY);
                }
                PosicionY += altoLetra;

                // This is the final totals row, 14 line heights down. A PAGAR is the only text
                // placed right of the second divider.
                e.Graphics.DrawString("TOTAL HABERES", this.printFont, Brushes.Black, posX, PosicionY);
                e.Graphics.DrawString("$ " + this.cue_monto_total_haberes, this.printFont, Brushes.Black, posL, PosicionY);
                e.Graphics.DrawString("TOTAL DESCUENTOS", this.printFont, Brushes.Black, posD, PosicionY);
                e.Graphics.DrawString("$ " + this.cue_monto_total_descuentos, this.printFont, Brushes.Black, posF, PosicionY);
                e.Graphics.DrawString("A PAGAR $ " + this.cue_monto_a_pagar, this.printFont, Brushes.Black, posJ, PosicionY);
            } catch { }                  
                   
            PosicionY += altoLetra;

            // The box is returned whether or not its contents were drawn, so the footer's position
            // does not depend on the row's data.
            return rectCuerpo;
        }

        /// <summary>
        /// Draws the receipt text beside the city, date and signature columns, then the row's note
        /// and card-payment line. Finally it moves to the next row and tells the printer whether
        /// another page follows.
        /// </summary>
        public void printPiedePagina(object sender, PrintPageEventArgs e, Rectangle rectanguloCuerpo)
        {
            int xLeftMargin = e.MarginBounds.Left;
            int yTopMargin = rectanguloCuerpo.Bottom + 20;
            int xRightMargin = e.MarginBounds.Right - 5;

            // 3.1 line heights is enough room for the three text lines of the receipt.
            Rectangle rectPie = new Rectangle(xLeftMargin, yTopMargin, (xRightMargin - xLeftMargin), (int)(altoLetra * 3.1));
            e.Graphics.DrawRectangle(Pens.Black, rectPie);

            // Dividers at 445 and 533 units from the left margin separate the certificate text,
            // the city and date, and the signature column.
            float posX = xLeftMargin + 445.0f;
            float posC = posX + 88.0f; 

            e.Graphics.DrawLine(Pens.Black, posX, rectPie.Top, posX, rectPie.Bottom);
            e.Graphics.DrawLine(Pens.Black, posC, rectPie.Top, posC, rectPie.Bottom);

            PosicionY = rectPie.Top;
            e.Graphics.DrawString("Certifico que he recibido de " + this.pie_empresa +
                " la suma indicada a", this.printFont, Brushes.Black, xLeftMargin, PosicionY);
            PosicionY += altoLetra;
            e.Graphics.DrawString("mi entera satisfacción, y no tengo cargo ni cobro alguno posterior que", this.printFont, Brushes.Black, xLeftMargin, PosicionY);
            e.Graphics.DrawString("" + this.pie_ciudad, this.fuenteChica, Brushes.Black, posX, PosicionY);
            e.Graphics.DrawString("  _______________________", this.printFont, Brushes.Black, posC, PosicionY);
            PosicionY += altoLetra;
            e.Graphics.DrawString("hacer por ninguno de los conceptos comprendidos en esta liquidación.", this.printFont, Brushes.Black, xLeftMargin, PosicionY);
            e.Graphics.DrawString(" " + this.pie_fecha, this.printFont, Brushes.Black, posX, PosicionY);
            e.Graphics.DrawString("  RECIBÍ CONFORME", this.printFont, Brushes.Black, posC +30f, PosicionY);
            // The notes start 2 units below the third line, roughly at the footer box's bottom
            // edge, so they print beneath the box.
            PosicionY += altoLetra+2;

            try
            {
                // Drawing into a rectangle lets a long note wrap across the full footer width
                // within 3 line heights.
                Rectangle rectNotas = new Rectangle(rectPie.Left, (int)PosicionY, rectPie.Right - rectPie.Left, (int)(altoLetra * 3 + 5));

                // If column 36 is missing, the exception skips both lines. If only column 37 is
                // missing, the note prints and the card line does not.
                e.Graphics.DrawString("NOTA: " + (this.datos_cuerpo[this.contador, 36] ?? "").ToUpper(), this.printFont, Brushes.Black, rectNotas);
                PosicionY += altoLetra*3+10;

                e.Graphics.DrawString("PAGO CON TARJETA BANCARIA: " + (this.datos_cuerpo[this.contador, 37] ?? "").ToUpper(), this.printFont, Brushes.Black, rectPie.Left, PosicionY);
                PosicionY += altoLetra;
            } catch 
            {                
            }

            // The row advances outside the try so a failed row still moves on; otherwise every
            // page would repeat the same row.
            this.contador++;

            // nro_hoja is the number of the page just drawn, so pages continue until it equals the
            // row count. With 3 rows, pages 1 and 2 request more and page 3 stops. An empty table
            // still yields one page, because this check only runs after a page is drawn.
            if (this.nro_hoja < this.cantidad_registros)
            {
                e.HasMorePages = true;
                this.nro_hoja++;
            }
            else
            {
                e.HasMorePages = false;
            }
        }
    }
}
