/*
 * Checks the stock-listing and article-search queries of BMAlmacenes against a small fixed data
 * set of three branches, four articles, their available stock and two price lists. The constructor
 * seeds that data before each test, and both tests only read it, comparing one projected column of
 * each result in order.
 */
using System.Linq;
using Xunit;

namespace Evlatia.DataLibrary.Tests
{
    public class ListasExistenciasTests
    {
        public ListasExistenciasTests()
        {
            BaseDatos.Sesion();
            // INSERT IGNORE skips rows whose keys already exist, so the seed can run before every
            // test without failing on duplicates. Branch 40 holds stock of 401 and 403 and zero of
            // 402 and 404, which is what the filtered and unfiltered calls below tell apart.
            BaseDatos.Ejecutar("INSERT IGNORE INTO Sucursales VALUES (40, 'Centro'), (41, 'Norte'), (42, 'Sur');"
                + "INSERT IGNORE INTO Articulos (Id, Clave, Descripcion, IdMarca, IdLinea, IdTroncal, IdExtension) VALUES"
                + " (401, 'TOR-01', 'Tornillo chico', 1, 5, 1, 1), (402, 'TOR-02', 'Tornillo grande', 2, 5, 1, 1),"
                + " (403, 'TUE-01', 'Tuerca', 1, 6, 1, 1), (404, 'ARA-01', 'Arandela', 1, 7, 1, 2);"
                + "INSERT IGNORE INTO ExistenciasDisp VALUES (40, 401, 5), (40, 402, 0), (40, 403, 7), (40, 404, 0), (41, 401, 3), (42, 401, 4), (41, 402, 6);"
                + "INSERT IGNORE INTO Precios VALUES (1, 401, 10.50), (1, 402, 20), (2, 401, 9);");
        }

        [Fact]
        public void ListaLasExistenciasDisponiblesPorGrupoArticuloSucursalYDistribucion()
        {
            // Articles 401 and 402 share IdLinea 5, while 403 and 404 are on 6 and 7. Article 402
            // is listed even though its stock at branch 40 is zero.
            Assert.Equal(new uint[] { 401, 402 }, BMAlmacenes.ObtenerExistenciasDisponiblesPorGrupo(40, 401).Select(e => e.IdArticulo));
            Assert.Equal(new uint[] { 5, 3, 4 }, BMAlmacenes.ObtenerExistenciasDisponiblesPorArticulo(401).Select(e => e.Cantidad));
            // Without the flag, the zero row of 402 at branch 40 is dropped, leaving only branch
            // 41 with 6 units. Passing false keeps that zero row.
            Assert.Equal(new uint[] { 41 }, BMAlmacenes.ObtenerExistenciasDisponiblesPorArticulo(402).Select(e => e.IdSucursal));
            Assert.Equal(new uint[] { 40, 41 }, BMAlmacenes.ObtenerExistenciasDisponiblesPorArticulo(402, false).Select(e => e.IdSucursal));
            Assert.Equal(new uint[] { 5, 7 }, BMAlmacenes.ObtenerExistenciasDisponiblesPorSucursal(40, true).Select(e => e.Cantidad));
            Assert.Equal(new uint[] { 5, 6, 7 }, BMAlmacenes.ObtenerExistenciasDisponiblesPorSucursal(40, false).Select(e => e.IdLinea));
            // Branch 40 is left out: 3 and 4 are the stock of 401 at branches 41 and 42.
            Assert.Equal(new uint[] { 3, 4 }, BMAlmacenes.ObtenerExistenciasDisponiblesParaDistribucion(40, 401).Select(e => e.Cantidad));
            Assert.Equal(new[] { "Norte", "Sur" }, BMAlmacenes.ObtenerExistenciasDisponiblesParaDistribucionConDescripcion(40, 401).Select(e => e.Sucursal));
        }

        [Fact]
        public void BuscaArticulosConSuDisponiblePrecioYParaDistribucion()
        {
            Assert.Equal(new uint[] { 5, 0 }, BMAlmacenes.BuscarExistenciaArticulos("TOR", 40).Select(e => e.Cantidad));
            Assert.Equal(402u, Assert.Single(BMAlmacenes.BuscarExistenciaArticulos("TOR", 40, 1, 1)).IdArticulo);
            Assert.Equal(new[] { 10.50m, 20m }, BMAlmacenes.BuscarExistenciaArticulosConPrecio("Tornillo", 40, 1).Select(e => e.Precio));

            var disponibles = BMAlmacenes.BuscarDisponibleArticulosParaDistribucion("TOR", 40, 0, 0, 0);
            Assert.Equal(new[] { "401-41", "401-42", "402-41" }, disponibles.Select(e => e.IdArticulo + "-" + e.IdSucursal));
            var agrupados = BMAlmacenes.BuscarDisponibleArticulosParaDistribucion("TOR", 40, 0, 0, 0, true);
            // Grouped by article: 401 sums 3 + 4 = 7 across branches 41 and 42, and 402 has 6 at
            // branch 41.
            Assert.Equal(new uint[] { 7, 6 }, agrupados.Select(e => e.Cantidad));
            Assert.Equal(402u, Assert.Single(BMAlmacenes.BuscarDisponibleArticulosParaDistribucion("", 40, 2, 5, 1, true)).IdArticulo);
            Assert.Equal(401u, Assert.Single(BMAlmacenes.BuscarDisponibleArticulosParaDistribucion("TOR", 40, 0, 0, 0, true, 0, 1)).IdArticulo);
        }
    }
}
