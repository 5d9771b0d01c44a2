namespace Evlatia.DataLibrary.Configuration
{
    /// <summary>
    /// Valores globales de la librería, fijados por el servicio al iniciar
    /// </summary>
    public static class Globales
    {
        /// <summary>
        /// Cadena de conexión a la base de datos
        /// </summary>
        public static string ConnectionString { get; set; }
    }
}
