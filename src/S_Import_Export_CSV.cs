/*
 * Reads CSV files into DataTable objects and writes query results or grid contents to CSV files,
 * then opens the written file. Each writer puts a header line of upper-cased column names first,
 * then one line per row. The separator follows every value, so each line ends in one. The
 * query-based writers get their rows through getConsulta, which uses the passed connection or else
 * the session one from S_ConexionBD, and shows a message box before rethrowing a database error.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Util;

namespace GestionRemuneraciones
{
    public class S_Import_Export_CSV
    {
        /// <summary>
        /// Builds a table named after the file: the first line gives the column names, each later
        /// line becomes a row, and the column count comes from the widest line. A null, empty or
        /// missing path gives FileNotFoundException; any later failure becomes a plain Exception
        /// with a fixed message.
        /// </summary>
        public DataTable ImportarCSV(string fileName, Encoding encoding, string separator)
        {
            DataTable dt = null;
            if (fileName != null && !fileName.Equals(String.Empty) && File.Exists(fileName))
            {
                try
                {
                    FileInfo fileInfo = new FileInfo(fileName);
                    string tableName = fileInfo.Name;

                    //Leer todas las lineas del archivo CSV
                    List<string> csvData = new List<string>();
                    using StreamReader reader = new StreamReader(fileName, encoding);
                    string linea;
                    for (linea = reader.ReadLine(); linea != null; linea = reader.ReadLine())
                    {
                        csvData.Add(linea);
                    }

                    // Crear la lista de arrays de string, donde cada elemento de la lista corresponderá a una fila en el CSV
                    // y cada elemento del array correspondera a cada columna en la fila
                    List<string[]> csvLines = new List<string[]>();
                    int numbercolums = 0;
                    foreach (string l in csvData)
                    {
                        // StringSplitOptions.None keeps empty cells: with separator ";" the line
                        // "a;b;;" gives four cells (a, b, empty, empty), so trailing separators
                        // widen the table.
                        string[] cells = l.Split(new string[] { separator }, System.StringSplitOptions.None);
                        if (cells.Length > numbercolums)
                            numbercolums = cells.Length;
                        csvLines.Add(cells);
                    }

                    // Creamos un DataTable donde la primera fila contiene los nombres de las tablas
                    dt = new DataTable(tableName);
                    for (int i = 0; i < numbercolums; i++)
                    {
                        DataColumn column = new DataColumn();
                        // A header shorter than the widest row makes GetValue throw for the extra
                        // indices; the name then stays empty, and the collection assigns a default
                        // one such as Column1.
                        try
                        {
                            column.ColumnName = csvLines[0].GetValue(i).ToString();
                        }
                        catch
                        {
                        }
                        // A repeated header name makes Add throw, which the outer catch turns into
                        // the fixed read error.
                        dt.Columns.Add(column);
                    }
                    foreach (string[] row in csvLines)
                    {
                        // Values missing from a short row take the column default; the header line
                        // is added as a row here as well.
                        dt.Rows.Add(row);
                    }
                    // Removes that header row. An empty file has no row 0, so RemoveAt throws and
                    // the caller gets the fixed read error.
                    dt.Rows.RemoveAt(0);
                    // Leaves every row Unchanged, with no pending additions.
                    dt.AcceptChanges();
                }
                catch
                {
                    throw new Exception("No se puede leer el archivo CSV.");
                }
            }
            else
            {
                throw new FileNotFoundException("El sistema no puede encontrar el archivo CSV.");
            }
            return dt;
        }
        /// <summary>
        /// Writes the grid's column names and cell values to archivo and opens the file. Only a
        /// failure to open is replaced by a plain Exception; write errors pass through as they are.
        /// </summary>
        public void ExportarCSV(DataGridView data, string separador, string archivo)
        {
            int registros = data.RowCount, columnas = data.ColumnCount;
            string linea = "";
            int filas, columna;

            // File.OpenWrite does not truncate, so deleting first keeps a shorter new file from
            // ending in bytes of an old one; File.Delete does nothing when the file is absent.
            File.Delete(archivo);
            Stream salida_nomina;
            StreamWriter strw;

            salida_nomina = File.OpenWrite(archivo);
            strw = new StreamWriter(salida_nomina, System.Text.Encoding.Default);

            for (columna = 0; columna < columnas; columna++)
                linea = linea + data.Columns[columna].Name.ToUpper() + separador;
            strw.WriteLine(linea);
            linea = "";
            for (filas = 0; filas < (registros - 1); filas++)
            {
                for (columna = 0; columna < columnas; columna++)
                    linea = linea + data.Rows[filas].Cells[columna].Value.ToString() + separador;
                strw.WriteLine(linea);
                linea = "";
            }
            strw.Close();
            try
            {
                Abrir(archivo);
            }
            catch (Exception)
            {
                throw new Exception("No se encuentra el archivo");
            }
        }
        /// <summary>
        /// Runs consulta, writes the result to tabla.csv in the temp folder and opens it, while a
        /// four-step progress window tracks: shown, data read, header written, rows written. Each
        /// value is wrapped in delimitador, so with delimitador " and separador ; the values 1 and
        /// Ana give "1";"Ana";. Any failure closes the window and becomes a plain Exception.
        /// </summary>
        public void ExportarCSV(string consulta,string tabla, string separador, string delimitador, SqlConnection conexion)
        {
            string archivo = Path.Combine(Path.GetTempPath(), tabla + ".csv");
            Barra_progreso barra = null;
            try
            {
                barra = new Barra_progreso("Por favor espere un momento...");
                barra.setMaximo(4);
                barra.Show();
                barra.aumentarBarra();

                DataSet ds = getConsulta(consulta, tabla, conexion);
                barra.aumentarBarra();
                Stream stream;
                StreamWriter salida;

                int registros = ds.Tables[0].Rows.Count;
                int columnas = ds.Tables[0].Columns.Count;
                string linea = "";
                File.Delete(archivo);

                stream = File.OpenWrite(archivo);
                salida = new StreamWriter(stream, System.Text.Encoding.Default);

                int columna, filas;

                for (columna = 0; columna < columnas; columna++)
                    linea = linea + ds.Tables[0].Columns[columna].ColumnName.ToUpper() + separador;
                salida.WriteLine(linea);
                linea = "";
                barra.aumentarBarra();

                for (filas = 0; filas < registros; filas++)
                {
                    for (columna = 0; columna < columnas; columna++)
                        linea = linea + delimitador + ds.Tables[0].Rows[filas][columna].ToString() + delimitador + separador;
                    salida.WriteLine(linea);
                    linea = "";
                }
                salida.Close();
                barra.aumentarBarra();
                // The window is disposed here on success and in the catch on failure, so it never
                // outlives the call.
                barra.Dispose();
                Abrir(archivo);
            }
            catch (Exception)
            {
                if (barra != null) barra.Dispose();
                throw new Exception("No se puede exportar el archivo CSV");
            }
        }
        /// <summary>
        /// On Unix, hands the file to xdg-open with the path in quotes so spaces survive;
        /// elsewhere, passes the path itself to Process.Start.
        /// </summary>
        private void Abrir(string archivo)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "\"" + archivo + "\"");
            else
                Process.Start(archivo);
        }
        /// <summary>
        /// Writes only the header line of tabla's columns to tabla.csv in the temp folder and opens
        /// it, giving an empty template; top 1 keeps the query small, since only the column list is
        /// used.
        /// </summary>
        public void ExportarPlantilla(string tabla, string separador, string delimitador, SqlConnection conexion)
        {
            string archivo = Path.Combine(Path.GetTempPath(), tabla + ".csv");
            DataSet ds = getConsulta("select top 1 * from " + tabla, tabla, conexion);
            Stream stream;
            StreamWriter salida;

            int columnas = ds.Tables[0].Columns.Count;
            string linea = "";
            File.Delete(archivo);
            stream = File.OpenWrite(archivo);
            salida = new StreamWriter(stream, System.Text.Encoding.Default);
            for (int columna = 0; columna < columnas; columna++)
                linea = linea + ds.Tables[0].Columns[columna].ColumnName.ToUpper() + separador;
            salida.WriteLine(linea);
            salida.Close();
            try
            {
                Abrir(archivo);
            }
            catch (Exception)
            {
                throw new Exception("No se encuentra el archivo");
            }
        }
        /// <summary>
        /// Writes the query result to ruta_archivo plus .csv without opening it, through the
        /// session connection and with no delimiter around values. A failed delete of an older file
        /// is ignored, and writing is still tried.
        /// </summary>
        public void ExportaryGuardar(string ruta_archivo, string consulta,string tabla, string separador)
        {
            DataSet ds = getConsulta(consulta, tabla);
            Stream stream;
            StreamWriter salida;

            int registros = ds.Tables[0].Rows.Count;
            int columnas = ds.Tables[0].Columns.Count;
            string archivo = ruta_archivo + ".csv";
            string linea = "";
            try
            {
                File.Delete(ruta_archivo + ".csv");
            }
            catch
            {
            }
            stream = File.OpenWrite(archivo);
            salida = new StreamWriter(stream, System.Text.Encoding.Default);

            int columna,filas;

            for (columna = 0; columna < columnas; columna++)
                linea = linea + ds.Tables[0].Columns[columna].ColumnName.ToUpper() + separador;
            salida.WriteLine(linea);
            linea = "";

            for (filas = 0; filas < registros; filas++)
            {
                for (columna = 0; columna < columnas; columna++)
                    linea = linea + ds.Tables[0].Rows[filas][columna].ToString() + separador;
                salida.WriteLine(linea);
                linea = "";
            }
            salida.Close();
        }
        /// <summary>
        /// Fills a new DataSet with consulta's result under the name tabla; Fill opens a closed
        /// connection and closes it again. A SQL error shows a box that treats number 10054 as a
        /// lost connection and gives the number of any other. Every error is then rethrown
        /// unchanged.
        /// </summary>
        private DataSet getConsulta(string consulta,string tabla, SqlConnection conexion = null)
        {
            DataSet ds = new DataSet();//resultados la consulta es devuelta en el dataset 
            SqlConnection conn = null;
            try
            {
                conn = conexion ?? S_ConexionBD.getConexion();
                SqlCommand command = new SqlCommand(); // se utiliza para ejecutar una instruccion en sql (select,insert,update)
                command.Connection = conn;
                command.CommandTimeout = 50; //segundos en los que se desconectara la conexión, si es que no se ha ejecutado
                command.CommandText = consulta; // incrustamos la consulta en el command
                SqlDataAdapter adapter = new SqlDataAdapter(); // a este adapter incrustaremos el command
                adapter.SelectCommand = command;
                adapter.Fill(ds, tabla); // llenamos el dataset
            }
            catch (SqlException eSql)
            {
                if (eSql.Number==10054)
                    MessageBox.Show("Se ha Perdido la conexion,por favor conéctese nuevamente", "Error con la conexion", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("Error al obtener la información,\nNumero de error:"+eSql.Number, "Error:"+eSql.Number, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Console.Write(eSql.Message);
                throw;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                MessageBox.Show("Error al obtener la informacion de la base de datos", "Error de BD", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw;
            }
            return ds;
        }
    }
}
