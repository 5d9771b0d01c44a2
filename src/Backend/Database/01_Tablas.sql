-- Tablas de almacenes de Evlatia (MariaDB). Las claves (Cve...) son el carácter de cada valor de las enumeraciones de Evlatia.Entities.

CREATE TABLE Personal (
    Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
    Usuario VARCHAR(50) NOT NULL UNIQUE,
    Nombre VARCHAR(100) NOT NULL
);

CREATE TABLE PersonalPermisos (
    IdPersonal INT UNSIGNED NOT NULL,
    Permiso VARCHAR(50) NOT NULL,
    PRIMARY KEY (IdPersonal, Permiso)
);

CREATE TABLE Sucursales (
    Id INT UNSIGNED PRIMARY KEY,
    Descripcion VARCHAR(100) NOT NULL
);

-- CveTipo: 'N' normal; cualquier otra clave marca un artículo especial.
CREATE TABLE Articulos (
    Id INT UNSIGNED PRIMARY KEY,
    Clave VARCHAR(30) NOT NULL,
    Descripcion VARCHAR(200) NOT NULL,
    IdMarca INT UNSIGNED NOT NULL DEFAULT 0,
    IdLinea INT UNSIGNED NOT NULL DEFAULT 0,
    IdTroncal INT UNSIGNED NOT NULL DEFAULT 0,
    IdExtension INT UNSIGNED NOT NULL DEFAULT 0,
    Categoria VARCHAR(50),
    CveTipo CHAR(1) NOT NULL DEFAULT 'N',
    CveStatus CHAR(1) NOT NULL DEFAULT 'A'
);

CREATE TABLE Precios (
    IdPrecio INT UNSIGNED NOT NULL,
    IdArticulo INT UNSIGNED NOT NULL,
    Precio DECIMAL(12,2) NOT NULL,
    PRIMARY KEY (IdPrecio, IdArticulo)
);

CREATE TABLE ExistenciasFisicas (
    IdSucursal INT UNSIGNED NOT NULL,
    IdArticulo INT UNSIGNED NOT NULL,
    Cantidad INT UNSIGNED NOT NULL,
    PRIMARY KEY (IdSucursal, IdArticulo)
);

CREATE TABLE ExistenciasDisp LIKE ExistenciasFisicas;

CREATE TABLE ExistenciasFiscales (
    IdArticulo INT UNSIGNED PRIMARY KEY,
    Cantidad INT UNSIGNED NOT NULL
);

CREATE TABLE ExistenciasFisicasKardex (
    Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
    CveOrigen CHAR(1),
    IdOrigen INT UNSIGNED,
    CveTipo CHAR(1) NOT NULL,
    CveMotivo CHAR(1),
    IdArticulo INT UNSIGNED NOT NULL,
    Cantidad INT UNSIGNED NOT NULL,
    IdSucursal INT UNSIGNED NOT NULL,
    IdSucursalRef INT UNSIGNED,
    CveStatus CHAR(1) NOT NULL,
    Observaciones VARCHAR(500),
    AplicarProveedor CHAR(1) NOT NULL DEFAULT 'N',
    IdMotivoCambioEntrada INT UNSIGNED,
    Fecha DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    Usuario INT UNSIGNED NOT NULL
);

CREATE TABLE ExistenciasDispKardex (
    Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
    CveOrigen CHAR(1),
    IdOrigen INT UNSIGNED,
    CveTipo CHAR(1) NOT NULL,
    CveMotivo CHAR(1),
    IdArticulo INT UNSIGNED NOT NULL,
    Cantidad INT UNSIGNED NOT NULL,
    IdSucursal INT UNSIGNED NOT NULL,
    CveStatus CHAR(1) NOT NULL,
    Observaciones VARCHAR(500),
    Fecha DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    Usuario INT UNSIGNED NOT NULL
);

CREATE TABLE ExistenciasFiscalesKardex (
    Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
    CveOrigen CHAR(1),
    IdOrigen INT UNSIGNED,
    CveTipo CHAR(1) NOT NULL,
    CveMotivo CHAR(1),
    IdArticulo INT UNSIGNED NOT NULL,
    Cantidad INT UNSIGNED NOT NULL,
    CveStatus CHAR(1) NOT NULL,
    Observaciones VARCHAR(500),
    Fecha DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    Usuario INT UNSIGNED NOT NULL
);

CREATE TABLE SeriesArticulos (
    Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
    IdKardex INT UNSIGNED NOT NULL,
    Serie VARCHAR(100) NOT NULL,
    CveStatus CHAR(1) NOT NULL,
    Usuario INT UNSIGNED NOT NULL
);

CREATE TABLE MotivosCambioEntrada (
    Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
    Descripcion VARCHAR(100) NOT NULL,
    CveTipo CHAR(1) NOT NULL,
    CveStatus CHAR(1) NOT NULL
);

INSERT INTO MotivosCambioEntrada (Id, Descripcion, CveTipo, CveStatus) VALUES
    (1, 'Devolución a proveedor', 'E', 'A'),
    (2, 'Mercancía dañada', 'E', 'A'),
    (3, 'Faltante en la entrega', 'E', 'A'),
    (4, 'Error de captura', 'S', 'A'),
    (5, 'Diferencia de inventario', 'E', 'I');

CREATE TABLE Compras (
    Id INT UNSIGNED PRIMARY KEY,
    IdOrden INT UNSIGNED NOT NULL,
    IdProveedor INT UNSIGNED NOT NULL,
    PorcentajeImpuesto DECIMAL(6,4) NOT NULL
);

CREATE TABLE ComprasDetalle (
    Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
    IdCompra INT UNSIGNED NOT NULL,
    IdArticulo INT UNSIGNED NOT NULL,
    Cantidad INT UNSIGNED NOT NULL,
    Unitario DECIMAL(12,2) NOT NULL
);

CREATE TABLE ComprasSolicitudNC (
    Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
    IdOrigen INT UNSIGNED NOT NULL,
    IdOrden INT UNSIGNED NOT NULL,
    Fecha DATETIME NOT NULL,
    IdProveedor INT UNSIGNED NOT NULL,
    Referencia INT UNSIGNED NOT NULL,
    Observaciones VARCHAR(500),
    PorcentajeImpuesto DECIMAL(6,4) NOT NULL,
    Impuesto DECIMAL(12,2) NOT NULL,
    Importe DECIMAL(12,2) NOT NULL,
    TotalArticulos INT UNSIGNED NOT NULL,
    CveOrigen CHAR(1) NOT NULL,
    CveStatus CHAR(1) NOT NULL,
    Usuario INT UNSIGNED NOT NULL
);

CREATE TABLE ComprasSolicitudNCDetalle (
    Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
    IdSolicitud INT UNSIGNED NOT NULL,
    IdArticulo INT UNSIGNED NOT NULL,
    Cantidad INT UNSIGNED NOT NULL,
    Unitario DECIMAL(12,2) NOT NULL,
    Impuesto DECIMAL(12,2) NOT NULL,
    Importe DECIMAL(12,2) NOT NULL,
    IdMotivoCambio INT UNSIGNED NOT NULL,
    CveStatus CHAR(1) NOT NULL,
    Usuario INT UNSIGNED NOT NULL
);

-- CveStatus: 'N' nueva, 'C' confirmada, 'B' dada de baja.
CREATE TABLE PeticionesEspeciales (
    Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
    IdArticulo INT UNSIGNED NOT NULL,
    IdSucDestino INT UNSIGNED NOT NULL,
    IdSucOrigen INT UNSIGNED NOT NULL,
    Cantidad INT UNSIGNED NOT NULL,
    IdPersonal INT UNSIGNED,
    CveStatus CHAR(1) NOT NULL,
    Fecha DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Disponible y solicitado de los artículos especiales por sucursal; la reconstruye EjecutarUnionTabla.
CREATE TABLE ExistenciasEspeciales (
    IdSucursal INT UNSIGNED NOT NULL,
    Sucursal VARCHAR(100) NOT NULL,
    IdArticulo INT UNSIGNED NOT NULL,
    Clave VARCHAR(30) NOT NULL,
    Descripcion VARCHAR(200) NOT NULL,
    IdLinea INT UNSIGNED NOT NULL,
    Categoria VARCHAR(50),
    CveTipo CHAR(1) NOT NULL,
    Disponible INT UNSIGNED NOT NULL,
    Solicitado INT UNSIGNED NOT NULL,
    PRIMARY KEY (IdSucursal, IdArticulo)
);

CREATE VIEW KardexFisico AS
    SELECT Id, CveOrigen AS Origen, IdOrigen, CveTipo AS Movimiento, CveMotivo AS Motivo, IdArticulo, Cantidad, IdSucursal,
        IdSucursalRef AS IdReferencia, CveStatus AS Status, Observaciones, AplicarProveedor, IdMotivoCambioEntrada, Fecha, Usuario AS ModificadoPor
    FROM ExistenciasFisicasKardex;

CREATE VIEW KardexDisp AS
    SELECT Id, CveOrigen AS Origen, IdOrigen, CveTipo AS Movimiento, CveMotivo AS Motivo, IdArticulo, Cantidad, IdSucursal,
        CveStatus AS Status, Observaciones, Fecha, Usuario AS ModificadoPor
    FROM ExistenciasDispKardex;

CREATE VIEW KardexFiscal AS
    SELECT Id, CveOrigen AS Origen, IdOrigen, CveTipo AS Movimiento, CveMotivo AS Motivo, IdArticulo, Cantidad,
        CveStatus AS Status, Observaciones, Fecha, Usuario AS ModificadoPor
    FROM ExistenciasFiscalesKardex;
