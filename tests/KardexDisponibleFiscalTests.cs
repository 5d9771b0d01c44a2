/*
 * Tests the ledgers of available and fiscal stock. A saved entry or exit is expected to be applied
 * at once and to move the stock, with no authorization step. The tests also read movements by id,
 * by filter and by page, read the catalog of motives by type and status, and check that an
 * employee without permissions cannot save.
 */
using System.Linq;
using Evlatia.Entities;
using Telnotra.Exceptions;
using Xunit;

namespace Evlatia.DataLibrary.Tests
{
    public class KardexDisponibleFiscalTests
    {
        public KardexDisponibleFiscalTests()
        {
            BaseDatos.Sesion();
        }

        [Fact]
        public void UnMovimientoDisponibleMueveLaExistenciaYSeLee()
        {
            // At branch 30, article 301 receives 8 units and loses 3, so the available stock is
            // expected to end at 5.
            ExistenciaDisponible entrada = new ExistenciaDisponible
            {
                Movimiento = TipoMovimiento.Entrada, Motivo = MotivoFisico.Ajuste, IdArticulo = 301, Cantidad = 8, IdSucursal = 30, Observaciones = "Alta"
            };
            // The exit sets no Motivo, and the save is still expected to succeed.
            ExistenciaDisponible salida = new ExistenciaDisponible { Movimiento = TipoMovimiento.Salida, IdArticulo = 301, Cantidad = 3, IdSucursal = 30 };

            Assert.True(BMAlmacenes.GuardarExistenciaDisponible(entrada));
            Assert.True(BMAlmacenes.GuardarExistenciaDisponible(salida));
            Assert.Equal(5u, BMAlmacenes.ObtenerExistenciaDisponible(30, 301));
            // Saving fills entrada.Id, which is used here to read the movement back with Aplicado
            // status and its Observaciones.
            ExistenciaDisponible leida = BMAlmacenes.ObtenerExistenciaDisponiblePorId(entrada.Id);
            Assert.Equal(StatusMovimientoDisponible.Aplicado, leida.Status);
            Assert.Equal("Alta", leida.Observaciones);
            // The filter uses only the set fields, article and Salida, so the entry is left out.
            ExistenciasDisponibles salidas = BMAlmacenes.ObtenerExistenciaDisponible(new ExistenciaDisponible { IdArticulo = 301, Movimiento = TipoMovimiento.Salida });
            Assert.Equal(salida.Id, Assert.Single(salidas).Id);
            // Passing 1, 1 with the article filter is expected to return only the exit, the second
            // of the two movements.
            Assert.Equal(salida.Id, Assert.Single(BMAlmacenes.ObtenerExistenciaDisponible(new ExistenciaDisponible { IdArticulo = 301 }, 1, 1)).Id);
        }

        [Fact]
        public void UnMovimientoFiscalMueveLaExistenciaYSeLee()
        {
            ExistenciaFiscal entrada = new ExistenciaFiscal { Movimiento = TipoMovimiento.Entrada, Motivo = MotivoFiscal.Compra, IdArticulo = 302, Cantidad = 6 };
            ExistenciaFiscal salida = new ExistenciaFiscal { Movimiento = TipoMovimiento.Salida, Motivo = MotivoFiscal.Venta, IdArticulo = 302, Cantidad = 2 };

            Assert.True(BMAlmacenes.GuardarExistenciaFiscal(entrada));
            Assert.True(BMAlmacenes.GuardarExistenciaFiscal(salida));
            // Fiscal stock has no branch: 6 in and 2 out leave 4 for article 302.
            Assert.Equal(4u, BMAlmacenes.ObtenerExistenciaFiscal(302));
            Assert.Equal(StatusMovimiento.Aplicado, BMAlmacenes.ObtenerExistenciaFiscalPorId(salida.Id).Status);
            Assert.Equal(entrada.Id, Assert.Single(BMAlmacenes.ObtenerExistenciaFiscal(new ExistenciaFiscal { IdArticulo = 302, Motivo = MotivoFiscal.Compra })).Id);
        }

        [Fact]
        public void ObtieneLosMotivosDeUnTipoYStatus()
        {
            MotivosCambioEntrada motivos = BMAlmacenes.ObtenerPorTipoStatus(TipoMovimiento.Entrada, Status.Activo);

            // No test inserts these motives, so the active entry motives 1, 2 and 3 and the
            // inactive motive 5 must already exist in the database as created.
            Assert.Equal(new uint[] { 1, 2, 3 }, motivos.Select(m => m.Id));
            Assert.Equal(5u, Assert.Single(BMAlmacenes.ObtenerPorTipoStatus(TipoMovimiento.Entrada, Status.Inactivo)).Id);
        }

        [Fact]
        public void SinPermisoNoSeGuardanMovimientos()
        {
            // The rest of the test runs as the seeded employee who has no permissions.
            BaseDatos.Sesion(BaseDatos.SinPermisos);

            Assert.Throws<TelnotraException>(() => BMAlmacenes.GuardarExistenciaDisponible(new ExistenciaDisponible { IdArticulo = 303, Cantidad = 1, IdSucursal = 30 }));
            Assert.Throws<TelnotraException>(() => BMAlmacenes.GuardarExistenciaFiscal(new ExistenciaFiscal { IdArticulo = 303, Cantidad = 1 }));
            // The refused fiscal save must leave nothing written, so article 303 still reads 0.
            Assert.Equal(0u, BMAlmacenes.ObtenerExistenciaFiscal(303));
        }
    }
}
