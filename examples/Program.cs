using System;
using System.Security.Principal;
using System.Threading;
using Evlatia.DataLibrary;
using Evlatia.DataLibrary.Configuration;
using Evlatia.Entities;

// Registra una entrada de 5 martillos en la matriz, la autoriza y la aplica, e imprime la existencia física antes y después.
Globales.ConnectionString = Environment.GetEnvironmentVariable("EVLATIA_DB");
Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("ejemplo"), null);

Console.WriteLine("Existencia física antes: " + BMAlmacenes.ObtenerExistenciaFisica(1, 1));
ExistenciaFisica entrada = new ExistenciaFisica
{
    Origen = TipoOrigenFisico.Ajuste, Movimiento = TipoMovimiento.Entrada, Motivo = MotivoFisico.Ajuste,
    IdArticulo = 1, Cantidad = 5, IdSucursal = 1, Observaciones = "Entrada del ejemplo"
};
BMAlmacenes.GuardarExistenciaFisica(entrada);
BMAlmacenes.AutorizarExistenciaFisica(entrada.Id);
BMAlmacenes.AplicarExistenciaFisica(entrada.Id);
Console.WriteLine("Existencia física después: " + BMAlmacenes.ObtenerExistenciaFisica(1, 1));
