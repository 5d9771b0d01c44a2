using System;
using System.Data;
using System.Linq;
using Xunit;

namespace Evlatia.DataLibrary.Tests
{
    public class EspecialesTests
    {
        public EspecialesTests()
        {
            BaseDatos.Sesion();
            // ExistenciasDisp rows are (branch, article, quantity), so (50, 501, 6) means 6 units
            // of article 501 are available at branch 50.
            BaseDatos.Ejecutar("INSERT IGNORE INTO Sucursales VALUES (50, 'Bodega'), (51, 'Tienda');"
                + "INSERT IGNORE INTO Articulos (Id, Clave, Descripcion, IdLinea, Categoria, CveTipo) VALUES"
                + " (501, 'ESP-01', 'Taladro', 8, 'Herramienta', 'E'), (502, 'ESP-02', 'Podadora', 8, 'Jardín', 'E'), (503, 'NOR-01', 'Clavo', 8, 'Ferretería', 'N');"
                + "INSERT IGNORE INTO ExistenciasDisp VALUES (50, 501, 6), (51, 501, 1), (50, 502, 2), (50, 503, 9);");
        }

        // Disponible y solicitado de un artículo en una sucursal, según un resultado del reporte.
        private static string Renglon(DataSet reporte, uint sucursal, uint articulo)
        {
            // Single throws when no row matches the pair or when more than one does, so a
            // duplicated row in the report also fails the test.
            DataRow renglon = reporte.Tables[0].Rows.Cast<DataRow>()
                .Single(r => Convert.ToUInt32(r["IdSucursal"]) == sucursal && Convert.ToUInt32(r["IdArticulo"]) == articulo);
            return renglon["Disponible"] + "/" + renglon["Solicitado"];
        }

        [Fact]
        public void ReportaElDisponibleDeLosArticulosEspecialesYSusCategorias()
        {
            // 8 and "E" match the line and type of the seeded articles; article 503, of type N, is
            // expected to be left out.
            DataSet reporte = BMAlmacenes.buscarDisponibleArticulosEspeciales(8, "E");

            Assert.Equal("6/0", Renglon(reporte, 50, 501));
            Assert.Equal("2/0", Renglon(reporte, 50, 502));
            Assert.DoesNotContain(reporte.Tables[0].Rows.Cast<DataRow>(), r => Convert.ToUInt32(r["IdArticulo"]) == 503);
            // The sequence must equal this one exactly and in this order, so the category of the
            // type N article must not appear.
            Assert.Equal(new[] { "Herramienta", "Jardín" }, BMAlmacenes.Obtenercategorias().Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["Categoria"]));
            DataSet articulo = BMAlmacenes.obtenerArticulosEspecialesPorId(8, "E", 501);
            // Asking for article 501 alone also returns branch 51, where 1 unit is available and
            // nothing is requested.
            Assert.Equal("1/0", Renglon(articulo, 51, 501));
            Assert.All(articulo.Tables[0].Rows.Cast<DataRow>(), r => Assert.Equal(501u, Convert.ToUInt32(r["IdArticulo"])));
        }

        [Fact]
        public void UnaPeticionSeGuardaActualizaConfirmaYDaDeBaja()
        {
            // A request for 2 units is expected to start with status "N" and to record the
            // employee as an unsigned integer.
            DataRow peticion = BMAlmacenes.GuardarPeticionesEspeciales(501, 51, 50, 2).Tables[0].Rows[0];
            uint id = Convert.ToUInt32(peticion["Id"]);
            Assert.Equal("N", peticion["CveStatus"]);
            Assert.IsType<uint>(peticion["IdPersonal"]);
            // The request counts against branch 50, the third argument: its available quantity
            // stays at 6 and its requested quantity becomes 2.
            Assert.Equal("6/2", Renglon(BMAlmacenes.buscarDisponibleArticulosEspeciales(8, "E"), 50, 501));

            Assert.Equal(3u, Convert.ToUInt32(BMAlmacenes.GuardarPeticionesEspecialesdos(id, 501, 51, 50, 3).Tables[0].Rows[0]["Cantidad"]));
            // This variant is expected to change the quantity to 4 and to keep the employee
            // recorded when the request was saved.
            DataRow sinEmpleado = BMAlmacenes.GuardarPeticionesEspeciales2(id, 501, 51, 50, 4).Tables[0].Rows[0];
            Assert.Equal(4u, Convert.ToUInt32(sinEmpleado["Cantidad"]));
            Assert.Equal(peticion["IdPersonal"], sinEmpleado["IdPersonal"]);
            Assert.Equal("C", BMAlmacenes.GuardarPeticionesEspeciales15(501, "51", 50).Tables[0].Rows[0]["CveStatus"]);

            // The lookup with Baja takes the branches as text and must return this one request.
            // After the confirmation and this lookup, the requested quantity at branch 50 is back
            // to 0.
            Assert.Equal(id, Convert.ToUInt32(BMAlmacenes.buscarDisponibleArticulosEspecialesBaja("51", "50", 501).Tables[0].Rows.Cast<DataRow>().Single()["Id"]));
            Assert.Equal("6/0", Renglon(BMAlmacenes.buscarDisponibleArticulosEspeciales(8, "E"), 50, 501));
            // Branch text with a trailing comma or with two ids is expected to throw
            // FormatException.
            Assert.Throws<FormatException>(() => BMAlmacenes.buscarDisponibleArticulosEspecialesBaja("51,", "50", 501));
            Assert.Throws<FormatException>(() => BMAlmacenes.GuardarPeticionesEspeciales15(501, "51;52", 50));
        }
    }
}
