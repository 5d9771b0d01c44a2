/*
 * Tests reading stock in three ways: physical and available by branch and article, and fiscal by
 * article only. Each reading has two forms. One returns the quantity, and the other fills Cantidad
 * in an Existencia and returns whether a row was found.
 */
using Evlatia.Entities;
using Xunit;

namespace Evlatia.DataLibrary.Tests
{
    public class ExistenciasTests
    {
        public ExistenciasTests()
        {
            BaseDatos.Sesion();
        }

        [Fact]
        public void ObtieneLasExistenciasFisicaDisponibleYFiscalDeCadaArticulo()
        {
            // The fiscal table has no branch column, which matches ObtenerExistenciaFiscal taking
            // only the article; (10, 101, 7) gives 7 physical units for article 101 at branch 10.
            BaseDatos.Ejecutar("INSERT INTO ExistenciasFisicas VALUES (10, 101, 7), (10, 102, 3);"
                + "INSERT INTO ExistenciasDisp VALUES (10, 101, 5), (10, 102, 2);"
                + "INSERT INTO ExistenciasFiscales VALUES (101, 9), (102, 4);");

            Assert.Equal(7u, BMAlmacenes.ObtenerExistenciaFisica(10, 101));
            Assert.Equal(2u, BMAlmacenes.ObtenerExistenciaDisponible(10, 102));
            Assert.Equal(9u, BMAlmacenes.ObtenerExistenciaFiscal(101));
            Existencia existencia = new Existencia { IdSucursal = 10, IdArticulo = 102 };
            // The same Existencia is reused, and each call overwrites Cantidad: 3 physical, then 2
            // available, then 4 fiscal for article 102.
            Assert.True(BMAlmacenes.ObtenerExistenciaFisica(existencia));
            Assert.Equal(3u, existencia.Cantidad);
            Assert.True(BMAlmacenes.ObtenerExistenciaDisponible(existencia));
            Assert.Equal(2u, existencia.Cantidad);
            Assert.True(BMAlmacenes.ObtenerExistenciaFiscal(existencia));
            Assert.Equal(4u, existencia.Cantidad);
        }

        [Fact]
        public void UnArticuloSinExistenciaDaCeroOFalso()
        {
            // Article 199 has no rows. The quantity forms give 0, the same as real zero stock, so
            // only the Existencia forms, which return false, show that the row is missing.
            Existencia existencia = new Existencia { IdSucursal = 10, IdArticulo = 199 };

            Assert.Equal(0u, BMAlmacenes.ObtenerExistenciaFisica(10, 199));
            Assert.Equal(0u, BMAlmacenes.ObtenerExistenciaDisponible(10, 199));
            Assert.Equal(0u, BMAlmacenes.ObtenerExistenciaFiscal(199));
            Assert.False(BMAlmacenes.ObtenerExistenciaFisica(existencia));
            Assert.False(BMAlmacenes.ObtenerExistenciaDisponible(existencia));
            Assert.False(BMAlmacenes.ObtenerExistenciaFiscal(existencia));
        }
    }
}
