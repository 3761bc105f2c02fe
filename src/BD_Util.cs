/*
 * Gathers miscellaneous lookups used by the UI: simple one-column lists (units, table columns,
 * regions, comunas, log sections), location searches through ConsultaBD.BuscarCualquierColumna,
 * and filtered reads of the change log (getRegistro) and parameters (getParametros). The filtered
 * reads build SQL text by concatenation. Values pass through Escapar, which doubles single quotes,
 * and bracketed column names pass through EscaparColumna, which doubles closing brackets. Each
 * query opens a fresh connection from S_ConexionBD.getConexion. Desconectar ends the session by
 * disconnecting and clearing the stored user name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

using Util;
using System.Linq;

namespace GestionRemuneraciones
{
    public class BD_Util
    {
        /// <summary>
        /// Doubles every single quote so that the value can sit inside a '...' literal; for example
        /// O'Higgins becomes O''Higgins. A null value is returned unchanged.
        /// </summary>
        private static string Escapar(string valor)
        {
            return valor == null ? valor : valor.Replace("'", "''");
        }

        /// <summary>
        /// Doubles every ] so that the name can sit inside [...]; for example a]b becomes a]]b. A
        /// null name is returned unchanged.
        /// </summary>
        private static string EscaparColumna(string columna)
        {
            return columna == null ? columna : columna.Replace("]", "]]");
        }

        internal ArrayList getUnidadesMedida()
        {
            return new S_ConsultasGenericas().Consultas_1_Dimension(S_ConexionBD.getConexion(), "select unidad_medida from unidad_medida");


        }

        public ArrayList getNombreColumnas(string nombreTabla)
        {
            // Lists the column names of the given table from information_schema.columns, with the
            // table name quote-escaped.
            return new S_ConsultasGenericas().Consultas_1_Dimension(S_ConexionBD.getConexion(), " SELECT column_name FROM information_schema.columns WHERE table_name = '" + Escapar(nombreTabla) + "'");

        }

        public ArrayList getCodigosRegiones()
        {
            return new S_ConsultasGenericas().Consultas_1_Dimension(S_ConexionBD.getConexion(), "select cod_region from region order by cod_region");

        }

        public ArrayList getNombreComunas(string cod_region)
        {
            // An empty code returns every comuna; any other code filters by codigo_region. A null
            // code throws at Equals.
            if(cod_region.Equals(""))
                return new S_ConsultasGenericas().Consultas_1_Dimension(S_ConexionBD.getConexion(), "select comuna from comuna order by comuna");
 
            return new S_ConsultasGenericas().Consultas_1_Dimension(S_ConexionBD.getConexion(), "select comuna from comuna where codigo_region='" + Escapar(cod_region) + "' order by comuna");
        }

        internal DataTable GetRegiones(string filtroValor, string columna, bool vigente, string filtroAdicional, string orderBy, bool primeros200)
        {
            
            // Searches getRegiones keyed on Código Region, with an empty validity column and empty
            // ordering passed to BuscarCualquierColumna; getComunas and getCiudades below follow
            // the same shape.
            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, string.Empty, filtroAdicional, string.Empty, "getRegiones", "Código Region", primeros200, S_ConexionBD.getConexion());
        }

        internal DataTable GetComunas(string filtroValor, string columna, bool vigente, string filtroAdicional, string orderBy, bool primeros200)
        {
       
            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, string.Empty, filtroAdicional, string.Empty, "getComunas", "Código Comuna", primeros200, S_ConexionBD.getConexion());
        }

        internal DataTable GetCiudades(string filtroValor, string columna, bool vigente, string filtroAdicional, string orderBy, bool primeros200)
        {
            
            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, string.Empty, filtroAdicional, string.Empty, "getCiudades", "Código Ciudad", primeros200, S_ConexionBD.getConexion());
        }

        /// <summary>
        /// Builds the change-log query from up to three column/value pairs, a section and an
        /// optional date range. Each part is added only when its value is non-empty. All the string
        /// arguments must be non-null, because each one is tested with Equals.
        /// </summary>
        public DataTable getRegistro(string filtro1, string filtro_valor1,
                                     string filtro2, string filtro_valor2,
                                     string filtro3, string filtro_valor3,
                                     string seccion,
                                     string rango_fecha, string fecha_desde, string fecha_hasta)
        {
            // Every fragment starts with " and ", which is why the base query carries the
            // always-true [Nombre Usuario]=[Nombre Usuario] to attach them to.
            string sqlSentence="";

            // Text filters are substring matches: filtro1 "Código" with value "12" adds and
            // [Código] like '%12%'.
            if (!filtro_valor1.Equals(""))
                sqlSentence += " and [" + EscaparColumna(filtro1) + "] like '%" + Escapar(filtro_valor1) + "%' ";

            if (!filtro_valor2.Equals(""))
                sqlSentence += " and [" + EscaparColumna(filtro2) + "] like '%" + Escapar(filtro_valor2) + "%' ";

            if (!filtro_valor3.Equals(""))
                sqlSentence += " and [" + EscaparColumna(filtro3) + "] like '%" + Escapar(filtro_valor3) + "%' ";

           // "Cualquier Sección" means no section filter; getRegistroSecciones passes this same
           // label to its list query.
           if (!seccion.Equals("Cualquier Sección"))
                sqlSentence += " and [Sección Afectada] like '%" + Escapar(seccion) + "%'";

           // rango_fecha names the date column; both bounds are inserted as quoted text, so the
           // server has to convert them to dates.
           if (!rango_fecha.Equals(""))
               sqlSentence += " and [" + EscaparColumna(rango_fecha) + "] between '" + Escapar(fecha_desde) + "' and '" + Escapar(fecha_hasta) + "'";



           

            // Newest entries come first because of the descending order on Fecha Registro.
            return new S_ConsultasGenericas().Consultas_2_Dimensiones_DT(S_ConexionBD.getConexion(), "select  [Nombre Usuario], [Nombre Completo], [Fecha Registro], [Sección Afectada], [Acción Realizada], [Código], [Valor Antiguo], [Valor Nuevo]" +
                                                                                                      " from dbo.getRegistro where [Nombre Usuario]=[Nombre Usuario]" +
                sqlSentence +
                                                                                                        " order by [Fecha Registro] desc");
        }

        /// <summary>
        /// Free-text search of the change log: a non-empty value must appear in any one of the
        /// listed columns, and an empty value returns the whole log.
        /// </summary>
        public DataTable getRegistro(string filtro_valor)
        {
            if (!filtro_valor.Equals(""))
            {
                string valor = Escapar(filtro_valor);
                // Style 105 formats the date as dd-mm-yyyy, so typing 05-03 matches dates that
                // contain it in that form. Código is not among the searched columns.
                filtro_valor = " where ( [Nombre Usuario] like '%" + valor + "%'" +
                                      " or [Nombre Completo] like '%" + valor + "%'" +
                                      " or convert(varchar,[Fecha Registro],105) like '%" + valor + "%'" +
                                      " or [Sección Afectada] like '%" + valor + "%'" +
                                      " or [Acción Realizada] like '%" + valor + "%'" +
                                      " or [Valor Antiguo] like '%" + valor + "%'"+
                                      " or [Valor Nuevo] like '%" + valor + "%' )";
            }

            return new S_ConsultasGenericas().Consultas_2_Dimensiones_DT(S_ConexionBD.getConexion(), "select  [Nombre Usuario], [Nombre Completo], [Fecha Registro], [Sección Afectada], [Acción Realizada], [Código], [Valor Antiguo], [Valor Nuevo]" +
                                                                                " from dbo.getRegistro " +  
                filtro_valor +
                                                                                " order by [Fecha Registro] desc");
        }

        /// <summary>
        /// Returns the distinct section names found in REGISTRO, for use as a filter list.
        /// </summary>
        public List<string> getRegistroSecciones()
        {

            List<String> arr = null;
            try
            {

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = S_ConexionBD.getConexion();
                cmd.CommandText = "select SECCION from REGISTRO group by SECCION";
                // The label passed here is the same "Cualquier Sección" value that getRegistro
                // treats as no filter.
                arr = new S_ConsultasGenericas().Consultas_1_Dimension(cmd, "Cualquier Sección");
            }
            catch
            {
                // Whatever failed is replaced by this S_Excepcion, and the original exception is
                // not attached.
                throw new S_Excepcion("E", "No se puede obtener el listado con secciones");
            }

            return arr;
            
        
        }

        /// <summary>
        /// With columna "Cualquiera", the value is matched as a substring across all six parameter
        /// columns. Any other column name is matched with LIKE and no added wildcards, so "IVA"
        /// matches exactly and "IV%" matches by prefix.
        /// </summary>
        internal DataTable getParametros(string filtroValor, string columna, string filtroAdicional)
        {
            if (columna.Equals("Cualquiera"))
            {
                string valor = Escapar(filtroValor);
                // The OR group is wrapped in parentheses so that it binds as a single condition
                // after the leading " and ".
                filtroValor = " and ([Código Parámetro] like '%" + valor + "%'" +
                                      " or Parámetro like '%" + valor + "%'" +
                                      " or [Valor Numérico] like '%" + valor + "%'" +
                                      " or [Valor Texto] like '%" + valor + "%'" +
                                      " or [Valor Fecha] like '%" + valor + "%'" +
                                      " or [Valor Lógico] like '%" + valor + "%')";
            }

            else
                filtroValor = " and [" + EscaparColumna(columna) + "] like '" + Escapar(filtroValor) + "'";

            // A null extra filter is turned into an empty string before concatenation. A non-null
            // filtroAdicional is appended verbatim, so it has to start with its own " and " or "
            // order by ".
            if( filtroAdicional == null ) 
                filtroAdicional = "";

            return new S_ConsultasGenericas().Consultas_2_Dimensiones_DT(S_ConexionBD.getConexion(), " select [Código Parámetro], Parámetro, [Valor Numérico], [Valor Texto], [Valor Fecha], [Valor Lógico] " +
                                                                                                     " from getParametros where [Código Parámetro]=[Código Parámetro] "+
                                                                                                     filtroValor+
                                                                                                     filtroAdicional);


        }

        /// <summary>
        /// Uses the current culture: for example "," where numbers are written as 1,5, and "."
        /// where they are written as 1.5.
        /// </summary>
        internal string getSeparadorDecimales()
        {
            return System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
        }

        internal string getRutaAyuda()
        {
           // The help file is expected in the executable's startup folder.
           return Application.StartupPath + "\\Ayuda sistema de producción.chm";
            
        }

        /// <summary>
        /// Disconnects first, and then clears the stored user name.
        /// </summary>
        internal void Desconectar()
        {
            S_ConexionBD.Desconectar();
            S_NivelAcceso.Nombre_Usuario = null;
        }

    }
}
