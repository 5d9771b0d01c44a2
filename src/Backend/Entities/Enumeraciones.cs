/*
 * Enumerations whose values are character codes, plus one helper per enum that turns a value into
 * the one-character key stored in the database. Every helper forwards to Clave.De, so all of them
 * share the same rule: the character of the value, or null for 0.
 */
using System;

namespace Evlatia.Entities
{
    // Cada valor de una enumeración es el carácter de la clave (Cve...) que se guarda en la base de datos; 0 es cualquiera.
    public enum TipoOrigenFisico { Compra = 'C', Traspaso = 'T', Venta = 'V', Ajuste = 'A' }

    /// <summary>
    /// Has the same codes as TipoOrigenFisico except Traspaso.
    /// </summary>
    public enum TipoOrigenFiscal { Compra = 'C', Venta = 'V', Ajuste = 'A' }

    public enum TipoMovimiento { Entrada = 'E', Salida = 'S' }

    /// <summary>
    /// Uses the same letters as TipoOrigenFisico, so the two convert to the same keys.
    /// </summary>
    public enum MotivoFisico { Compra = 'C', Traspaso = 'T', Venta = 'V', Ajuste = 'A' }

    public enum MotivoFiscal { Compra = 'C', Venta = 'V', Ajuste = 'A' }

    /// <summary>
    /// Only the physical status has Solicitado. The disponible and general statuses have just P, A
    /// and C.
    /// </summary>
    public enum StatusMovimientoFisico { Solicitado = 'S', Pendiente = 'P', Aplicado = 'A', Cancelado = 'C' }

    public enum StatusMovimientoDisponible { Pendiente = 'P', Aplicado = 'A', Cancelado = 'C' }

    public enum StatusMovimiento { Pendiente = 'P', Aplicado = 'A', Cancelado = 'C' }

    public enum Status { Activo = 'A', Inactivo = 'I', Cancelado = 'C' }

    public enum Logical { No = 'N', Si = 'S' }

    /// <summary>
    /// Has a single member. A value left at 0 converts to null.
    /// </summary>
    public enum SolicitudNCOrigen { Kardex = 'K' }

    public enum SolicitudNCStatus { Pendiente = 'P' }

    /// <summary>
    /// Shared by every helper below, so the key format is defined in one place.
    /// </summary>
    internal static class Clave
    {
        // Regresa la clave de un valor, o null para el valor por omisión.
        internal static string De(Enum valor)
        {
            // Convert.ToInt32 reads the enum's underlying number, so one method serves every enum
            // in this file.
            int codigo = Convert.ToInt32(valor);
            // Casts the code back to its character, for example Logical.Si is 83, which gives "S".
            // 0 has no member here and gives null, which callers send as the parameter value.
            return codigo == 0 ? null : ((char)codigo).ToString();
        }
    }

    /// <summary>
    /// The typed wrappers accept only their own enum, so a value of another enum cannot be passed
    /// by mistake.
    /// </summary>
    public static class TipoOrigenFisicoHelper
    {
        public static string ToString(TipoOrigenFisico value)
        {
            return Clave.De(value);
        }
    }

    public static class TipoOrigenFiscalHelper
    {
        public static string ToString(TipoOrigenFiscal value)
        {
            return Clave.De(value);
        }
    }

    public static class TipoMovimientoHelper
    {
        public static string ToString(TipoMovimiento value)
        {
            return Clave.De(value);
        }
    }

    public static class MotivoFisicoHelper
    {
        public static string ToString(MotivoFisico value)
        {
            return Clave.De(value);
        }
    }

    public static class MotivoFiscalHelper
    {
        public static string ToString(MotivoFiscal value)
        {
            return Clave.De(value);
        }
    }

    public static class StatusMovimientoFisicoHelper
    {
        public static string ToString(StatusMovimientoFisico value)
        {
            return Clave.De(value);
        }
    }

    public static class StatusMovimientoDisponibleHelper
    {
        public static string ToString(StatusMovimientoDisponible value)
        {
            return Clave.De(value);
        }
    }

    public static class StatusMovimientoHelper
    {
        public static string ToString(StatusMovimiento value)
        {
            return Clave.De(value);
        }
    }

    public static class StatusHelper
    {
        public static string ToString(Status value)
        {
            return Clave.De(value);
        }
    }

    public static class LogicalHelper
    {
        public static string ToString(Logical value)
        {
            return Clave.De(value);
        }
    }

    public static class SolicitudNCOrigenHelper
    {
        public static string ToString(SolicitudNCOrigen value)
        {
            return Clave.De(value);
        }
    }

    public static class SolicitudNCStatusHelper
    {
        public static string ToString(SolicitudNCStatus value)
        {
            return Clave.De(value);
        }
    }
}
