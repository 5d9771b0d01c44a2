/*
 * Checks that GenerarSolicitudNC turns pending purchase entries into credit-note requests, one per
 * purchase with a detail row per entry, and cancels those entries. Each test seeds two purchases
 * taxed at 0.16 and 0.08 and creates entries at branch 70 through the Entrada helper. It then
 * reads back both the entries and the request tables. The second test checks that a non-pending
 * entry, or a session without permissions, makes the whole call throw with nothing saved.
 */
using System;
using System.Linq;
using Evlatia.Entities;
using Telnotra.Exceptions;
using Xunit;

namespace Evlatia.DataLibrary.Tests
{
    public class SolicitudesNotasCreditoTests
    {
        public SolicitudesNotasCreditoTests()
        {
            BaseDatos.Sesion();
            BaseDatos.Ejecutar("INSERT IGNORE INTO Compras VALUES (71, 9001, 501, 0.16), (72, 9002, 502, 0.08);"
                + "INSERT IGNORE INTO ComprasDetalle (Id, IdCompra, IdArticulo, Cantidad, Unitario) VALUES"
                + " (1, 71, 701, 10, 100), (2, 71, 702, 10, 50), (3, 72, 703, 5, 10), (4, 72, 704, 5, 10);");
        }

        // Una entrada de la compra, pendiente (solicitada y autorizada) o solo solicitada.
        private static uint Entrada(uint compra, uint articulo, uint cantidad, bool autorizar = true)
        {
            ExistenciaFisica entrada = new ExistenciaFisica
            {
                Origen = TipoOrigenFisico.Compra, IdOrigen = compra, Movimiento = TipoMovimiento.Entrada, Motivo = MotivoFisico.Compra,
                IdArticulo = articulo, Cantidad = cantidad, IdSucursal = 70
            };
            BMAlmacenes.GuardarExistenciaFisica(entrada);
            if (autorizar)
                BMAlmacenes.AutorizarExistenciaFisica(entrada.Id);
            // The Id is read from the object after saving, so callers rely on
            // GuardarExistenciaFisica having filled it in.
            return entrada.Id;
        }

        [Fact]
        public void GeneraUnaSolicitudPorCompraConSusDetallesYCancelaLasEntradas()
        {
            uint dividida = Entrada(71, 702, 4);
            // Splitting one unit off the 4-unit entry leaves 3 in it and 1 in a new entry. Both
            // are sent, and they appear as two separate 702 detail rows below.
            uint[] ids = { Entrada(71, 701, 2), Entrada(72, 703, 3), dividida, BMAlmacenes.DividirExistenciaFisica(dividida, 1).Id };
            // This entry is authorized but not sent, so the request for purchase 72 counts only
            // the 3 units of 703.
            Entrada(72, 704, 1);

            ExistenciasFisicas procesadas = BMAlmacenes.GenerarSolicitudNC(ids);

            Assert.Equal(4, procesadas.Count);
            Assert.All(ids, id => Assert.Equal(StatusMovimientoFisico.Cancelado, BMAlmacenes.ObtenerExistenciaFisicaPorId(id).Status));
            Assert.All(ids, id => Assert.Equal(Logical.Si, BMAlmacenes.ObtenerExistenciaFisicaPorId(id).AplicarProveedor));
            // Purchase 71: 2 × 100 + 1 × 50 + 3 × 50 = 400, tax 400 × 0.16 = 64, total 464, and 2
            // + 1 + 3 = 6 articles. The order and supplier values come from the seeded Compras
            // row.
            Assert.Equal("400.00 64.00 464.00 6 9001 501", BaseDatos.Escalar("SELECT CONCAT_WS(' ', Importe - Impuesto, Impuesto, Importe, TotalArticulos, IdOrden, IdProveedor) FROM ComprasSolicitudNC WHERE IdOrigen = 71"));
            // 3 × 10 = 30, and 30 × 0.08 = 2.40 in tax.
            Assert.Equal("30.00 2.40 32.40 3", BaseDatos.Escalar("SELECT CONCAT_WS(' ', Importe - Impuesto, Impuesto, Importe, TotalArticulos) FROM ComprasSolicitudNC WHERE IdOrigen = 72"));
            Assert.Equal("701:2:200.00:32.00:232.00:1,702:1:50.00:8.00:58.00:1,702:3:150.00:24.00:174.00:1", BaseDatos.Escalar(
                "SELECT GROUP_CONCAT(CONCAT_WS(':', d.IdArticulo, d.Cantidad, d.Importe - d.Impuesto, d.Impuesto, d.Importe, d.IdMotivoCambio) ORDER BY d.IdArticulo, d.Cantidad)"
                + " FROM ComprasSolicitudNCDetalle d JOIN ComprasSolicitudNC s ON s.Id = d.IdSolicitud WHERE s.IdOrigen = 71"));

            ExistenciasFisicas listadas = BMAlmacenes.ObtenerSolicitudesNotasCredito(new ExistenciaFisica { IdSucursal = 70 }, DateTime.Today, DateTime.Today);
            Assert.Equal(ids.OrderBy(id => id), listadas.Select(e => e.Id));
        }

        [Fact]
        public void RechazaUnaEntradaNoPendienteSinGuardarNada()
        {
            uint pendiente = Entrada(72, 704, 1);
            uint solicitada = Entrada(72, 704, 1, false);

            Assert.Throws<TelnotraException>(() => BMAlmacenes.GenerarSolicitudNC(new[] { pendiente, solicitada }));
            Assert.Equal(StatusMovimientoFisico.Pendiente, BMAlmacenes.ObtenerExistenciaFisicaPorId(pendiente).Status);
            // Article 704 is never part of a successful request in either test, so any detail row
            // for it would have come from this rejected call.
            Assert.Equal(0L, Convert.ToInt64(BaseDatos.Escalar("SELECT COUNT(*) FROM ComprasSolicitudNCDetalle WHERE IdArticulo = 704")));

            // Without permissions, even a valid pending entry is rejected.
            BaseDatos.Sesion(BaseDatos.SinPermisos);
            Assert.Throws<TelnotraException>(() => BMAlmacenes.GenerarSolicitudNC(new[] { pendiente }));
        }
    }
}
