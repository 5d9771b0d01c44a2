using Evlatia.DataLibrary.Data;
using Evlatia.Entities;

namespace Evlatia.DataLibrary
{
    public class BMCompras
    {
        //Obtiene una compra por su id, con sus detalles salvo que se pida solo el encabezado.
        public static Compra ObtenerCompra(uint id, bool soloEncabezado)
        {
            Compra compra = DACompras.ObtenerCompra(id);
            // A purchase that is not found comes back null, and its details are then never
            // queried.
            if (compra != null && !soloEncabezado)
                compra.Detalles = DACompras.ObtenerDetallesCompra(id);
            return compra;
        }
    }
}
