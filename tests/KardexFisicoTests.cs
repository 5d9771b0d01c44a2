/*
 * Tests the ledger of physical stock at branch 20. A movement is requested, authorized and
 * applied, and it can then be reverted; it can also be split, canceled, or applied in bulk with
 * serial numbers. The tests read movements by id, filter, dates and page, and check refusals for
 * unknown ids and for an employee without permissions. Solicitar saves an adjustment that starts
 * as Solicitado, and failures are expected as TelnotraException.
 */
using System;
using Evlatia.Entities;
using Telnotra.Exceptions;
using Xunit;

namespace Evlatia.DataLibrary.Tests
{
    public class KardexFisicoTests
    {
        private const uint Sucursal = 20;

        public KardexFisicoTests()
        {
            BaseDatos.Sesion();
        }

        /// <summary>
        /// Creates and saves an adjustment of the given quantity at Sucursal, checking that the
        /// save succeeds.
        /// </summary>
        private static ExistenciaFisica Solicitar(uint articulo, uint cantidad, TipoMovimiento movimiento = TipoMovimiento.Entrada)
        {
            ExistenciaFisica existencia = new ExistenciaFisica
            {
                Origen = TipoOrigenFisico.Ajuste, Movimiento = movimiento, Motivo = MotivoFisico.Ajuste,
                IdArticulo = articulo, Cantidad = cantidad, IdSucursal = Sucursal, Observaciones = "Conteo"
            };
            // Saving is expected to fill existencia.Id, which the tests use for every later call
            // on the movement.
            Assert.True(BMAlmacenes.GuardarExistenciaFisica(existencia));
            return existencia;
        }

        [Fact]
        public void UnaEntradaSeSolicitaAutorizaAplicaYRevierte()
        {
            // The stock starts at 10, so an entry of 4 and an exit of 3 give 10 + 4 − 3 = 11 once
            // both are applied.
            BaseDatos.Ejecutar("INSERT INTO ExistenciasFisicas VALUES (20, 201, 10)");
            ExistenciaFisica entrada = Solicitar(201, 4);
            ExistenciaFisica salida = Solicitar(201, 3, TipoMovimiento.Salida);

            ExistenciaFisica leida = BMAlmacenes.ObtenerExistenciaFisicaPorId(entrada.Id);
            Assert.Equal(StatusMovimientoFisico.Solicitado, leida.Status);
            Assert.Equal("Conteo", leida.Observaciones);
            // Authorization moves a movement from Solicitado to Pendiente; only applying changes
            // the stock.
            Assert.True(BMAlmacenes.AutorizarExistenciaFisica(entrada.Id));
            Assert.True(BMAlmacenes.AutorizarExistenciaFisica(salida.Id));
            Assert.Equal(StatusMovimientoFisico.Pendiente, BMAlmacenes.ObtenerExistenciaFisicaPorId(entrada.Id).Status);
            Assert.True(BMAlmacenes.AplicarExistenciaFisica(entrada.Id));
            Assert.True(BMAlmacenes.AplicarExistenciaFisica(salida.Id));
            Assert.Equal(11u, BMAlmacenes.ObtenerExistenciaFisica(Sucursal, 201));

            // Reverting the entry of 4 leaves 11 − 4 = 7 and takes the movement out of Aplicado. A
            // second reversal of the same movement must throw.
            ExistenciaFisica revertida = BMAlmacenes.RevertirExistenciaFisica(entrada.Id);
            Assert.NotEqual(StatusMovimientoFisico.Aplicado, revertida.Status);
            Assert.Equal(7u, BMAlmacenes.ObtenerExistenciaFisica(Sucursal, 201));
            Assert.Throws<TelnotraException>(() => BMAlmacenes.RevertirExistenciaFisica(entrada.Id));
        }

        [Fact]
        public void ObtieneLosMovimientosPorFiltroFechasYPagina()
        {
            ExistenciaFisica primera = Solicitar(202, 1);
            ExistenciaFisica segunda = Solicitar(202, 2);
            Solicitar(202, 5, TipoMovimiento.Salida);
            ExistenciaFisica filtro = new ExistenciaFisica { IdArticulo = 202, Movimiento = TipoMovimiento.Entrada };

            // Both dates set to today must include movements saved today. The Entrada filter
            // leaves out the exit of 5, and the two entries come in id order.
            ExistenciasFisicas hoy = BMAlmacenes.ObtenerExistenciaFisica(filtro, DateTime.Today, DateTime.Today);
            Assert.Equal(new[] { primera.Id, segunda.Id }, hoy.ConvertAll(e => e.Id));
            // Passing 1, 1 is expected to return only the second entry, and a range starting
            // tomorrow returns nothing.
            Assert.Equal(segunda.Id, Assert.Single(BMAlmacenes.ObtenerExistenciaFisica(filtro, DateTime.Today, DateTime.Today, 1, 1)).Id);
            Assert.Empty(BMAlmacenes.ObtenerExistenciaFisica(filtro, DateTime.Today.AddDays(1), DateTime.Today.AddDays(2)));
        }

        [Fact]
        public void DividirDejaElRestoEnElOriginal()
        {
            ExistenciaFisica existencia = Solicitar(203, 10);

            // Splitting 4 units from a movement of 10 makes a new movement of 4 with entry motive
            // 2 and leaves 6 on the original.
            ExistenciaFisica nueva = BMAlmacenes.DividirExistenciaFisica(existencia.Id, 4, 2);
            Assert.NotEqual(existencia.Id, nueva.Id);
            Assert.Equal(4u, nueva.Cantidad);
            Assert.Equal(2u, nueva.IdMotivoCambioEntrada);
            Assert.Equal(6u, BMAlmacenes.ObtenerExistenciaFisicaPorId(existencia.Id).Cantidad);
            // Splitting off all 6 remaining units returns the original movement itself, and asking
            // for 7, more than remain, throws.
            Assert.Equal(existencia.Id, BMAlmacenes.DividirExistenciaFisica(existencia.Id, 6).Id);
            Assert.Throws<TelnotraException>(() => BMAlmacenes.DividirExistenciaFisica(existencia.Id, 7));
            BMAlmacenes.AutorizarExistenciaFisica(nueva.Id);
            BMAlmacenes.AplicarExistenciaFisica(nueva.Id);
            // Once a movement is applied, it can no longer be split.
            Assert.Throws<TelnotraException>(() => BMAlmacenes.DividirExistenciaFisica(nueva.Id, 1));
        }

        [Fact]
        public void CancelarGuardaObservacionesYProveedor()
        {
            ExistenciaFisica existencia = Solicitar(204, 2);

            // Canceling replaces the Observaciones of the movement, which were "Conteo", with the
            // reason, and stores the AplicarProveedor flag.
            Assert.True(BMAlmacenes.CancelarExistenciaFisica(existencia.Id, "Mercancía dañada", Logical.Si));
            ExistenciaFisica cancelada = BMAlmacenes.ObtenerExistenciaFisicaPorId(existencia.Id);
            Assert.Equal(StatusMovimientoFisico.Cancelado, cancelada.Status);
            Assert.Equal("Mercancía dañada", cancelada.Observaciones);
            Assert.Equal(Logical.Si, cancelada.AplicarProveedor);
        }

        [Fact]
        public void AplicaVariasConSusSeries()
        {
            ExistenciaFisica primera = Solicitar(205, 2);
            ExistenciaFisica segunda = Solicitar(206, 1);
            BMAlmacenes.AutorizarExistenciaFisica(primera.Id);
            BMAlmacenes.AutorizarExistenciaFisica(segunda.Id);
            // IdKardex links each serial to a movement: two serials for the first movement and one
            // for the second.
            SeriesArticulos series = new SeriesArticulos
            {
                new SerieArticulo { IdKardex = primera.Id, Serie = "A-1" },
                new SerieArticulo { IdKardex = primera.Id, Serie = "A-2" },
                new SerieArticulo { IdKardex = segunda.Id, Serie = "B-1" }
            };

            // Both movements must be authorized first. Applying them adds 2 units of article 205
            // at branch 20, and the serials of the first movement read back in the order they were
            // given.
            ExistenciasFisicas aplicadas = BMAlmacenes.AplicarExistenciasFisicas(new[] { primera.Id, segunda.Id }, series);
            Assert.All(aplicadas, e => Assert.Equal(StatusMovimientoFisico.Aplicado, e.Status));
            Assert.Equal(2u, BMAlmacenes.ObtenerExistenciaFisica(Sucursal, 205));
            Assert.Equal(new[] { "A-1", "A-2" }, BMAlmacenes.ObtenerSeriesArticulos(primera.Id).ConvertAll(s => s.Serie));
            // One unknown id makes the whole bulk call throw.
            Assert.Throws<TelnotraException>(() => BMAlmacenes.AplicarExistenciasFisicas(new[] { 999999u }));
        }

        [Fact]
        public void UnaSerieSeGuardaLeeYCancela()
        {
            SerieArticulo serie = new SerieArticulo { IdKardex = 77, Serie = "S-77" };

            Assert.True(BMAlmacenes.GuardarSerieArticulo(serie));
            Assert.Equal("S-77", BMAlmacenes.ObtenerSerieArticulo(serie.Id).Serie);
            Assert.Equal(Status.Activo, Assert.Single(BMAlmacenes.ObtenerSeriesArticulos(77)).Status);
            // Canceling keeps the serial but marks it Cancelado. The form that takes a
            // SerialArticulo fills it by Id and returns true.
            Assert.True(BMAlmacenes.CancelarSerieArticulo(serie.Id));
            SerieArticulo registro = new SerieArticulo { Id = serie.Id };
            Assert.True(BMAlmacenes.ObtenerSerieArticulo(registro));
            Assert.Equal(Status.Cancelado, registro.Status);
            // An unknown serial id gives null rather than an exception, unlike the methods for
            // physical movements.
            Assert.Null(BMAlmacenes.ObtenerSerieArticulo(999999));
        }

        [Fact]
        public void RechazaIdDesconocidoYFaltaDePermiso()
        {
            Assert.Throws<TelnotraException>(() => BMAlmacenes.AplicarExistenciaFisica(999999));
            Assert.Throws<TelnotraException>(() => BMAlmacenes.CancelarExistenciaFisica(999999, "", Logical.No));
            // The movement is created while the employee still has permissions, so the refusals
            // below come from the employee in session.
            ExistenciaFisica existencia = Solicitar(207, 1);

            BaseDatos.Sesion(BaseDatos.SinPermisos);
            Assert.Throws<TelnotraException>(() => BMAlmacenes.GuardarExistenciaFisica(new ExistenciaFisica { IdArticulo = 207, Cantidad = 1, IdSucursal = Sucursal }));
            Assert.Throws<TelnotraException>(() => BMAlmacenes.CancelarExistenciaFisica(existencia.Id, "", Logical.No));
            Assert.Throws<TelnotraException>(() => BMAlmacenes.RevertirExistenciaFisica(existencia.Id));
        }
    }
}
