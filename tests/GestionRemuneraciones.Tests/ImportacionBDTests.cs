/*
 * Drives the import screens end to end against the test database. Each test seeds rows with
 * Ejecutar and opens an SG_Importar window through a handler on Principal. It then writes CSV text
 * to a temporary file, moves on to the SG_PreliminarImportacion preview and runs its import.
 * Finally it checks the dialog messages and, through Valor, the stored rows. AbrirImportar and
 * Importar carry that sequence, so the preview must exist before its import handler is invoked.
 * Both windows are disposed afterwards so that later lookups by type pick up fresh ones.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class ImportacionBDTests : PruebaBD
    {
        /// <summary>
        /// Invokes the named handler on a new main window and takes the last SG_Importar in
        /// Application.OpenForms, which is the one that click just opened.
        /// </summary>
        private static SG_Importar AbrirImportar(string boton)
        {
            Principal principal = new Principal();
            Invocar(principal, boton);
            return Application.OpenForms.OfType<SG_Importar>().Last();
        }

        /// <summary>
        /// Returns the messages collected while the import runs. The SG_Importar passed in is
        /// disposed here, so the caller can't reuse it after this call.
        /// </summary>
        private static System.Collections.Generic.List<string> Importar(SG_Importar importar, string contenido)
        {
            string archivo = Path.GetTempFileName();
            File.WriteAllText(archivo, contenido);
            Campo<TextBox>(importar, "txt_archivo").Text = archivo;
            Invocar(importar, "button_siguiente_Click");
            SG_PreliminarImportacion preliminar = Application.OpenForms.OfType<SG_PreliminarImportacion>().Last();
            // The preview must show one grid row per data line. The text is trimmed, so the
            // trailing newline adds no empty element, then split on newlines, and the header is
            // subtracted. A header plus two rows gives 3 - 1 = 2.
            Assert.Equal(contenido.Trim().Split('\n').Length - 1, Campo<DataGridView>(preliminar, "dataGridView_datos").Rows.Count);
            var mensajes = Dialogos.Cerrar(() => Invocar(preliminar, "button_importar_Click"));
            preliminar.Dispose();
            importar.Dispose();
            return mensajes;
        }

        [Fact]
        public void ImportarLugaresDeTrabajo_PlantillaInsertaYActualiza()
        {
            // Raciones rows reference lugar_trabajo, so they are deleted first. Code 901 is then
            // reinserted as ANTIGUA so the import has to update it, while 902 is absent and has to
            // be inserted.
            Ejecutar("delete from raciones where codigo_lugar_trabajo in (901, 902)");
            Ejecutar("delete from lugar_trabajo where codigo_lugar_trabajo in (901, 902)");
            Ejecutar("insert into lugar_trabajo (codigo_lugar_trabajo, descripcion, direccion, cod_comuna, cod_ciudad) values (901, 'ANTIGUA', 'CALLE 1', 1, 1)");
            SG_Importar importar = AbrirImportar("button_importarLugares_Click");

            // The template link writes lugar_trabajo.csv to the temp folder. Its header ends with
            // a trailing separator, which the header uploaded below omits.
            Invocar(importar, "linkLabel_obtenerPlantilla_LinkClicked");
            Assert.Equal("CODIGO_LUGAR_TRABAJO;COD_EMPRESA;DESCRIPCION;DIRECCION;COD_COMUNA;COD_CIUDAD;DV_RBD;ESCUELA;UNIDAD_TERRITORIAL;DEPENDENCIA;SECTOR;ACCESO;CODIGO_RBD;NIVEL_EDUCACION;",
                File.ReadAllLines(Path.Combine(Path.GetTempPath(), "lugar_trabajo.csv"))[0]);

            // The second data row leaves the optional fields empty, so the import must accept
            // blanks in those positions.
            var mensajes = Importar(importar, "CODIGO_LUGAR_TRABAJO;COD_EMPRESA;DESCRIPCION;DIRECCION;COD_COMUNA;COD_CIUDAD;DV_RBD;ESCUELA;UNIDAD_TERRITORIAL;DEPENDENCIA;SECTOR;ACCESO;CODIGO_RBD;NIVEL_EDUCACION\n"
                + "901;1;Renovada;Calle 9;2;3;K;S;4;Municipal;Urbano;Libre;123;Básica\n"
                + "902;1;Nueva;Calle 2;5;6;;N;7;;;;;\n");

            Assert.Contains(mensajes, m => m.Contains("correctamente"));
            Assert.Equal("Renovada", Valor("select descripcion from lugar_trabajo where codigo_lugar_trabajo=901"));
            Assert.Equal("Nueva", Valor("select descripcion from lugar_trabajo where codigo_lugar_trabajo=902"));
        }

        [Fact]
        public void ImportarRaciones_FilaMalaSeRechazaSinEscribir()
        {
            Ejecutar("delete from raciones where codigo_lugar_trabajo=903");
            Ejecutar("delete from lugar_trabajo where codigo_lugar_trabajo=903");
            Ejecutar("insert into lugar_trabajo (codigo_lugar_trabajo, descripcion, direccion, cod_comuna, cod_ciudad) values (903, 'ESCUELA', 'CALLE 3', 1, 1)");
            string encabezado = "CODIGO_LUGAR_TRABAJO;PROGRAMA;DESAYUNO;ALMUERZO;LA_ONCE;CENA;COLACION;INSTITUCION;ESTRATO;FECHA_INGRESO;BONO_PRODUCCION\n";

            // The second row has its date year first, and that one bad row rejects the whole file.
            // The message names program P2, and nothing for 903 is stored, not even the valid P1
            // row.
            var mensajes = Importar(AbrirImportar("button_importarRaciones_Click"), encabezado
                + "903;P1;10;20;30;40;5;JUNAEB;1;01-03-2024;S\n"
                + "903;P2;10;20;30;40;5;JUNAEB;1;2024-03-01;S\n");

            Assert.Contains(mensajes, m => m.Contains("Programa: P2"));
            Assert.Equal(0, Valor("select count(*) from raciones where codigo_lugar_trabajo=903"));

            mensajes = Importar(AbrirImportar("button_importarRaciones_Click"), encabezado
                + "903;P1;10;20;30;40;5;JUNAEB;1;01-03-2024;S\n");
            Assert.Contains(mensajes, m => m.Contains("correctamente"));
            // The dd-mm-aaaa text is read day first, so the stored value has day 1 and month 3.
            Assert.Equal(new System.DateTime(2024, 3, 1), Valor("select fecha_ingreso from raciones where codigo_lugar_trabajo=903 and programa='P1'"));
        }

        [Fact]
        public void Siguiente_SinArchivoOSeparadorMuestraMensaje()
        {
            SG_Importar importar = AbrirImportar("button_importarLugares_Click");
            // With no path entered, the warning is about the empty file name.
            Assert.Contains(Dialogos.Cerrar(() => Invocar(importar, "button_siguiente_Click")), m => m.Contains("archivo no debe estar vacío"));
            Campo<TextBox>(importar, "txt_archivo").Text = "x.csv";
            // The path only has to be non-empty here: the asserted message is the separator
            // warning, reached with the separator box cleared.
            Campo<TextBox>(importar, "txt_separador").Text = "";
            Assert.Contains(Dialogos.Cerrar(() => Invocar(importar, "button_siguiente_Click")), m => m.Contains("separador"));
            importar.Dispose();
        }
    }
}
