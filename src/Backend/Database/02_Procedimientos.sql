-- Un procedimiento por comando: CommandsHelper.GetCommand("Grupo.Accion") llama a `Grupo.Accion`.
-- Un filtro en 0 o NULL coincide con todos; P_Registros 0 regresa todos los renglones, si no la página P_Pagina (desde 0).

DELIMITER //

CREATE PROCEDURE `Personal.ObtenerIdPorUsuario`(P_Usuario VARCHAR(50), OUT O_Id INT UNSIGNED)
BEGIN
    SELECT Id INTO O_Id FROM Personal WHERE Usuario = P_Usuario;
END //

CREATE PROCEDURE `Personal.TienePermiso`(P_IdPersonal INT UNSIGNED, P_Permiso VARCHAR(50), OUT O_Permitido INT UNSIGNED)
BEGIN
    SET O_Permitido = EXISTS (SELECT 1 FROM PersonalPermisos WHERE IdPersonal = P_IdPersonal AND Permiso = P_Permiso);
END //

-- Existencias

CREATE PROCEDURE `ExistenciasFisicas.Obtener`(P_IdSucursal INT UNSIGNED, P_IdArticulo INT UNSIGNED, OUT O_Cantidad INT UNSIGNED)
BEGIN
    SELECT Cantidad INTO O_Cantidad FROM ExistenciasFisicas WHERE IdSucursal = P_IdSucursal AND IdArticulo = P_IdArticulo;
END //

CREATE PROCEDURE `ExistenciasDisp.Obtener`(P_IdSucursal INT UNSIGNED, P_IdArticulo INT UNSIGNED, OUT O_Cantidad INT UNSIGNED)
BEGIN
    SELECT Cantidad INTO O_Cantidad FROM ExistenciasDisp WHERE IdSucursal = P_IdSucursal AND IdArticulo = P_IdArticulo;
END //

CREATE PROCEDURE `ExistenciasFiscales.Obtener`(P_IdArticulo INT UNSIGNED, OUT O_Cantidad INT UNSIGNED)
BEGIN
    SELECT Cantidad INTO O_Cantidad FROM ExistenciasFiscales WHERE IdArticulo = P_IdArticulo;
END //

-- Kardex físico y series de artículos

-- Suma a la existencia física de una sucursal la cantidad dada (negativa en una salida).
CREATE PROCEDURE `ExistenciasFisicas.Mover`(P_IdSucursal INT UNSIGNED, P_IdArticulo INT UNSIGNED, P_Cantidad INT)
BEGIN
    INSERT IGNORE INTO ExistenciasFisicas (IdSucursal, IdArticulo, Cantidad) VALUES (P_IdSucursal, P_IdArticulo, 0);
    UPDATE ExistenciasFisicas SET Cantidad = Cantidad + P_Cantidad WHERE IdSucursal = P_IdSucursal AND IdArticulo = P_IdArticulo;
END //

CREATE PROCEDURE `ExistenciasFisicasKardex.Guardar`(INOUT P_Id INT UNSIGNED, P_CveOrigen CHAR(1), P_IdOrigen INT UNSIGNED,
    P_CveTipo CHAR(1), P_CveMotivo CHAR(1), P_IdArticulo INT UNSIGNED, P_Cantidad INT UNSIGNED, P_IdSucursal INT UNSIGNED,
    P_IdSucursalRef INT UNSIGNED, P_CveStatus CHAR(1), P_Usuario INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO ExistenciasFisicasKardex (CveOrigen, IdOrigen, CveTipo, CveMotivo, IdArticulo, Cantidad, IdSucursal, IdSucursalRef, CveStatus, Usuario)
            VALUES (P_CveOrigen, P_IdOrigen, P_CveTipo, P_CveMotivo, P_IdArticulo, P_Cantidad, P_IdSucursal, P_IdSucursalRef, P_CveStatus, P_Usuario);
        SET P_Id = LAST_INSERT_ID();
    ELSE
        UPDATE ExistenciasFisicasKardex SET CveOrigen = P_CveOrigen, IdOrigen = P_IdOrigen, CveTipo = P_CveTipo, CveMotivo = P_CveMotivo,
            IdArticulo = P_IdArticulo, Cantidad = P_Cantidad, IdSucursal = P_IdSucursal, IdSucursalRef = P_IdSucursalRef,
            CveStatus = P_CveStatus, Usuario = P_Usuario
        WHERE Id = P_Id;
    END IF;
END //

CREATE PROCEDURE `ExistenciasFisicasKardex.GuardarObservaciones`(P_Id INT UNSIGNED, P_Observaciones VARCHAR(500), P_Usuario INT UNSIGNED)
BEGIN
    UPDATE ExistenciasFisicasKardex SET Observaciones = P_Observaciones, Usuario = P_Usuario WHERE Id = P_Id;
END //

CREATE PROCEDURE `ExistenciasFisicasKardex.ObtenerPorId`(P_Id INT UNSIGNED)
BEGIN
    SELECT * FROM KardexFisico WHERE Id = P_Id;
END //

CREATE PROCEDURE `ExistenciasFisicasKardex.Obtener`(P_CveOrigen CHAR(1), P_IdOrigen INT UNSIGNED, P_CveTipo CHAR(1), P_CveMotivo CHAR(1),
    P_IdArticulo INT UNSIGNED, P_IdSucursal INT UNSIGNED, P_IdSucursalRef INT UNSIGNED, P_FechaInicial DATETIME, P_FechaFinal DATETIME,
    P_CveStatus CHAR(1), P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    CALL `KardexFisico.Buscar`(P_CveOrigen, P_IdOrigen, P_CveTipo, P_CveMotivo, P_IdArticulo, P_IdSucursal, P_IdSucursalRef,
        P_FechaInicial, P_FechaFinal, P_CveStatus, FALSE, P_Pagina, P_Registros);
END //

-- Movimientos físicos por filtro y fechas; con P_SoloSolicitudesNC solo los que tienen solicitud de nota de crédito.
CREATE PROCEDURE `KardexFisico.Buscar`(P_CveOrigen CHAR(1), P_IdOrigen INT UNSIGNED, P_CveTipo CHAR(1), P_CveMotivo CHAR(1),
    P_IdArticulo INT UNSIGNED, P_IdSucursal INT UNSIGNED, P_IdSucursalRef INT UNSIGNED, P_FechaInicial DATETIME, P_FechaFinal DATETIME,
    P_CveStatus CHAR(1), P_SoloSolicitudesNC BOOL, P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    DECLARE desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, ~0, P_Registros);
    SELECT * FROM KardexFisico k
    WHERE (P_CveOrigen IS NULL OR Origen = P_CveOrigen) AND (P_IdOrigen = 0 OR IdOrigen = P_IdOrigen)
        AND (P_CveTipo IS NULL OR Movimiento = P_CveTipo) AND (P_CveMotivo IS NULL OR Motivo = P_CveMotivo)
        AND (P_IdArticulo = 0 OR IdArticulo = P_IdArticulo) AND (P_IdSucursal = 0 OR IdSucursal = P_IdSucursal)
        AND (P_IdSucursalRef = 0 OR IdReferencia = P_IdSucursalRef) AND (P_CveStatus IS NULL OR Status = P_CveStatus)
        AND DATE(Fecha) BETWEEN DATE(P_FechaInicial) AND DATE(P_FechaFinal)
        AND (NOT P_SoloSolicitudesNC OR EXISTS (SELECT 1 FROM ComprasSolicitudNC s JOIN ComprasSolicitudNCDetalle d ON d.IdSolicitud = s.Id
            WHERE s.IdOrigen = k.IdOrigen AND d.IdArticulo = k.IdArticulo))
    ORDER BY Id LIMIT desde, filas;
END //

CREATE PROCEDURE `ExistenciasFisicasKardex.Autorizar`(P_Id INT UNSIGNED, P_Usuario INT UNSIGNED)
BEGIN
    UPDATE ExistenciasFisicasKardex SET CveStatus = 'P', Usuario = P_Usuario WHERE Id = P_Id AND CveStatus = 'S';
END //

CREATE PROCEDURE `ExistenciasFisicasKardex.Aplicar`(P_Id INT UNSIGNED, P_Usuario INT UNSIGNED, OUT P_RowCount INT UNSIGNED)
BEGIN
    DECLARE v_sucursal, v_articulo INT UNSIGNED;
    DECLARE v_cantidad INT;
    UPDATE ExistenciasFisicasKardex SET CveStatus = 'A', Usuario = P_Usuario WHERE Id = P_Id AND CveStatus = 'P';
    SET P_RowCount = ROW_COUNT();
    IF P_RowCount > 0 THEN
        SELECT IdSucursal, IdArticulo, IF(CveTipo = 'E', 1, -1) * CAST(Cantidad AS SIGNED) INTO v_sucursal, v_articulo, v_cantidad
        FROM ExistenciasFisicasKardex WHERE Id = P_Id;
        CALL `ExistenciasFisicas.Mover`(v_sucursal, v_articulo, v_cantidad);
    END IF;
END //

-- Deshace el efecto de un movimiento aplicado y lo deja pendiente; P_Id queda en 0 si no estaba aplicado.
CREATE PROCEDURE `ExistenciasFisicasKardex.Revertir`(INOUT P_Id INT UNSIGNED, P_Usuario INT UNSIGNED)
BEGIN
    DECLARE v_sucursal, v_articulo INT UNSIGNED;
    DECLARE v_cantidad INT;
    UPDATE ExistenciasFisicasKardex SET CveStatus = 'P', Usuario = P_Usuario WHERE Id = P_Id AND CveStatus = 'A';
    IF ROW_COUNT() = 0 THEN
        SET P_Id = 0;
    ELSE
        SELECT IdSucursal, IdArticulo, IF(CveTipo = 'E', -1, 1) * CAST(Cantidad AS SIGNED) INTO v_sucursal, v_articulo, v_cantidad
        FROM ExistenciasFisicasKardex WHERE Id = P_Id;
        CALL `ExistenciasFisicas.Mover`(v_sucursal, v_articulo, v_cantidad);
    END IF;
END //

-- Inserta un movimiento con la cantidad pedida y deja el resto en el original; P_Id regresa el nuevo, o 0.
CREATE PROCEDURE `ExistenciasFisicasKardex.Dividir`(INOUT P_Id INT UNSIGNED, P_Cantidad INT UNSIGNED, P_IdMotivoCambioEntrada INT UNSIGNED, P_Usuario INT UNSIGNED)
BEGIN
    DECLARE original INT UNSIGNED DEFAULT P_Id;
    INSERT INTO ExistenciasFisicasKardex (CveOrigen, IdOrigen, CveTipo, CveMotivo, IdArticulo, Cantidad, IdSucursal, IdSucursalRef, CveStatus, Observaciones, IdMotivoCambioEntrada, Usuario)
        SELECT CveOrigen, IdOrigen, CveTipo, CveMotivo, IdArticulo, P_Cantidad, IdSucursal, IdSucursalRef, CveStatus, Observaciones, P_IdMotivoCambioEntrada, P_Usuario
        FROM ExistenciasFisicasKardex WHERE Id = original AND CveStatus <> 'A' AND Cantidad > P_Cantidad;
    IF ROW_COUNT() = 0 THEN
        SET P_Id = 0;
    ELSE
        SET P_Id = LAST_INSERT_ID();
        UPDATE ExistenciasFisicasKardex SET Cantidad = Cantidad - P_Cantidad, Usuario = P_Usuario WHERE Id = original;
    END IF;
END //

CREATE PROCEDURE `ExistenciasFisicasKardex.Cancelar`(P_Id INT UNSIGNED, P_Observaciones VARCHAR(500), P_AplicarProveedor CHAR(1), P_Usuario INT UNSIGNED)
BEGIN
    UPDATE ExistenciasFisicasKardex SET CveStatus = 'C', Observaciones = P_Observaciones, AplicarProveedor = P_AplicarProveedor, Usuario = P_Usuario
    WHERE Id = P_Id AND CveStatus <> 'C';
END //

CREATE PROCEDURE `SeriesArticulos.Guardar`(INOUT P_Id INT UNSIGNED, P_IdKardex INT UNSIGNED, P_Serie VARCHAR(100), P_Usuario INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO SeriesArticulos (IdKardex, Serie, CveStatus, Usuario) VALUES (P_IdKardex, P_Serie, 'A', P_Usuario);
        SET P_Id = LAST_INSERT_ID();
    ELSE
        UPDATE SeriesArticulos SET IdKardex = P_IdKardex, Serie = P_Serie, CveStatus = 'A', Usuario = P_Usuario WHERE Id = P_Id;
    END IF;
END //

CREATE PROCEDURE `SeriesArticulos.ObtenerPorId`(P_Id INT UNSIGNED)
BEGIN
    SELECT Id, IdKardex, Serie, CveStatus AS Status, Usuario AS ModificadoPor FROM SeriesArticulos WHERE Id = P_Id;
END //

CREATE PROCEDURE `SeriesArticulos.ObtenerPorKardex`(P_IdKardex INT UNSIGNED, P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    DECLARE desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, ~0, P_Registros);
    SELECT Id, IdKardex, Serie, CveStatus AS Status, Usuario AS ModificadoPor FROM SeriesArticulos
    WHERE IdKardex = P_IdKardex ORDER BY Id LIMIT desde, filas;
END //

CREATE PROCEDURE `SeriesArticulos.Cancelar`(P_Id INT UNSIGNED, P_Usuario INT UNSIGNED)
BEGIN
    UPDATE SeriesArticulos SET CveStatus = 'C', Usuario = P_Usuario WHERE Id = P_Id AND CveStatus <> 'C';
END //

-- Kardex disponible y fiscal, motivos de cambio de entrada

-- Un movimiento nuevo que se guarda aplicado mueve la existencia disponible de su sucursal y artículo.
CREATE PROCEDURE `ExistenciasDispKardex.Guardar`(INOUT P_Id INT UNSIGNED, P_CveOrigen CHAR(1), P_IdOrigen INT UNSIGNED,
    P_CveTipo CHAR(1), P_CveMotivo CHAR(1), P_IdArticulo INT UNSIGNED, P_Cantidad INT UNSIGNED, P_IdSucursal INT UNSIGNED,
    P_CveStatus CHAR(1), P_Usuario INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO ExistenciasDispKardex (CveOrigen, IdOrigen, CveTipo, CveMotivo, IdArticulo, Cantidad, IdSucursal, CveStatus, Usuario)
            VALUES (P_CveOrigen, P_IdOrigen, P_CveTipo, P_CveMotivo, P_IdArticulo, P_Cantidad, P_IdSucursal, P_CveStatus, P_Usuario);
        SET P_Id = LAST_INSERT_ID();
        IF P_CveStatus = 'A' THEN
            INSERT IGNORE INTO ExistenciasDisp (IdSucursal, IdArticulo, Cantidad) VALUES (P_IdSucursal, P_IdArticulo, 0);
            UPDATE ExistenciasDisp SET Cantidad = Cantidad + IF(P_CveTipo = 'E', 1, -1) * CAST(P_Cantidad AS SIGNED)
            WHERE IdSucursal = P_IdSucursal AND IdArticulo = P_IdArticulo;
        END IF;
    ELSE
        UPDATE ExistenciasDispKardex SET CveOrigen = P_CveOrigen, IdOrigen = P_IdOrigen, CveTipo = P_CveTipo, CveMotivo = P_CveMotivo,
            IdArticulo = P_IdArticulo, Cantidad = P_Cantidad, IdSucursal = P_IdSucursal, CveStatus = P_CveStatus, Usuario = P_Usuario
        WHERE Id = P_Id;
    END IF;
END //

CREATE PROCEDURE `ExistenciasDispKardex.GuardarObservaciones`(P_Id INT UNSIGNED, P_Observaciones VARCHAR(500), P_Usuario INT UNSIGNED)
BEGIN
    UPDATE ExistenciasDispKardex SET Observaciones = P_Observaciones, Usuario = P_Usuario WHERE Id = P_Id;
END //

CREATE PROCEDURE `ExistenciasDispKardex.ObtenerPorId`(P_Id INT UNSIGNED)
BEGIN
    SELECT * FROM KardexDisp WHERE Id = P_Id;
END //

CREATE PROCEDURE `ExistenciasDispKardex.Obtener`(P_CveOrigen CHAR(1), P_IdOrigen INT UNSIGNED, P_CveTipo CHAR(1), P_CveMotivo CHAR(1),
    P_IdArticulo INT UNSIGNED, P_IdSucursal INT UNSIGNED, P_CveStatus CHAR(1), P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    DECLARE desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, ~0, P_Registros);
    SELECT * FROM KardexDisp
    WHERE (P_CveOrigen IS NULL OR Origen = P_CveOrigen) AND (P_IdOrigen = 0 OR IdOrigen = P_IdOrigen)
        AND (P_CveTipo IS NULL OR Movimiento = P_CveTipo) AND (P_CveMotivo IS NULL OR Motivo = P_CveMotivo)
        AND (P_IdArticulo = 0 OR IdArticulo = P_IdArticulo) AND (P_IdSucursal = 0 OR IdSucursal = P_IdSucursal)
        AND (P_CveStatus IS NULL OR Status = P_CveStatus)
    ORDER BY Id LIMIT desde, filas;
END //

-- Un movimiento nuevo que se guarda aplicado mueve la existencia fiscal de su artículo.
CREATE PROCEDURE `ExistenciasFiscalesKardex.Guardar`(INOUT P_Id INT UNSIGNED, P_CveOrigen CHAR(1), P_IdOrigen INT UNSIGNED,
    P_CveTipo CHAR(1), P_CveMotivo CHAR(1), P_IdArticulo INT UNSIGNED, P_Cantidad INT UNSIGNED, P_CveStatus CHAR(1), P_Usuario INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO ExistenciasFiscalesKardex (CveOrigen, IdOrigen, CveTipo, CveMotivo, IdArticulo, Cantidad, CveStatus, Usuario)
            VALUES (P_CveOrigen, P_IdOrigen, P_CveTipo, P_CveMotivo, P_IdArticulo, P_Cantidad, P_CveStatus, P_Usuario);
        SET P_Id = LAST_INSERT_ID();
        IF P_CveStatus = 'A' THEN
            INSERT IGNORE INTO ExistenciasFiscales (IdArticulo, Cantidad) VALUES (P_IdArticulo, 0);
            UPDATE ExistenciasFiscales SET Cantidad = Cantidad + IF(P_CveTipo = 'E', 1, -1) * CAST(P_Cantidad AS SIGNED)
            WHERE IdArticulo = P_IdArticulo;
        END IF;
    ELSE
        UPDATE ExistenciasFiscalesKardex SET CveOrigen = P_CveOrigen, IdOrigen = P_IdOrigen, CveTipo = P_CveTipo, CveMotivo = P_CveMotivo,
            IdArticulo = P_IdArticulo, Cantidad = P_Cantidad, CveStatus = P_CveStatus, Usuario = P_Usuario
        WHERE Id = P_Id;
    END IF;
END //

CREATE PROCEDURE `ExistenciasFiscalesKardex.GuardarObservaciones`(P_Id INT UNSIGNED, P_Observaciones VARCHAR(500), P_Usuario INT UNSIGNED)
BEGIN
    UPDATE ExistenciasFiscalesKardex SET Observaciones = P_Observaciones, Usuario = P_Usuario WHERE Id = P_Id;
END //

CREATE PROCEDURE `ExistenciasFiscalesKardex.ObtenerPorId`(P_Id INT UNSIGNED)
BEGIN
    SELECT * FROM KardexFiscal WHERE Id = P_Id;
END //

CREATE PROCEDURE `ExistenciasFiscalesKardex.Obtener`(P_CveOrigen CHAR(1), P_IdOrigen INT UNSIGNED, P_CveTipo CHAR(1), P_CveMotivo CHAR(1),
    P_IdArticulo INT UNSIGNED, P_CveStatus CHAR(1), P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    DECLARE desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, ~0, P_Registros);
    SELECT * FROM KardexFiscal
    WHERE (P_CveOrigen IS NULL OR Origen = P_CveOrigen) AND (P_IdOrigen = 0 OR IdOrigen = P_IdOrigen)
        AND (P_CveTipo IS NULL OR Movimiento = P_CveTipo) AND (P_CveMotivo IS NULL OR Motivo = P_CveMotivo)
        AND (P_IdArticulo = 0 OR IdArticulo = P_IdArticulo) AND (P_CveStatus IS NULL OR Status = P_CveStatus)
    ORDER BY Id LIMIT desde, filas;
END //

CREATE PROCEDURE `MotivosCambioEntrada.ObtenerPorTipoStatus`(P_CveTipo CHAR(1), P_CveStatus CHAR(1), P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    DECLARE desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, ~0, P_Registros);
    SELECT Id, Descripcion, CveTipo AS Movimiento, CveStatus AS Status FROM MotivosCambioEntrada
    WHERE (P_CveTipo IS NULL OR CveTipo = P_CveTipo) AND (P_CveStatus IS NULL OR CveStatus = P_CveStatus)
    ORDER BY Id LIMIT desde, filas;
END //

-- Listas y búsquedas de existencias disponibles

-- Existencias disponibles en la sucursal de los artículos del grupo (línea y troncal) del artículo dado.
CREATE PROCEDURE `ExistenciasDisp.ObtenerPorGrupo`(P_IdSucursal INT UNSIGNED, P_IdArticulo INT UNSIGNED)
BEGIN
    SELECT d.IdSucursal, d.IdArticulo, d.Cantidad FROM ExistenciasDisp d
        JOIN Articulos a ON a.Id = d.IdArticulo
        JOIN Articulos g ON g.Id = P_IdArticulo AND g.IdLinea = a.IdLinea AND g.IdTroncal = a.IdTroncal
    WHERE d.IdSucursal = P_IdSucursal ORDER BY d.IdArticulo;
END //

CREATE PROCEDURE `ExistenciasDisp.ObtenerPorArticulo`(P_IdArticulo INT UNSIGNED, P_Existencias BOOL)
BEGIN
    SELECT IdSucursal, IdArticulo, Cantidad FROM ExistenciasDisp
    WHERE IdArticulo = P_IdArticulo AND (NOT P_Existencias OR Cantidad > 0) ORDER BY IdSucursal;
END //

-- Existencias disponibles de la sucursal sumadas por grupo (línea y troncal).
CREATE PROCEDURE `ExistenciasDisp.ObtenerPorSucursal`(P_IdSucursal INT UNSIGNED, P_Existencias BOOL)
BEGIN
    SELECT d.IdSucursal, a.IdLinea, a.IdTroncal, SUM(d.Cantidad) AS Cantidad FROM ExistenciasDisp d
        JOIN Articulos a ON a.Id = d.IdArticulo
    WHERE d.IdSucursal = P_IdSucursal GROUP BY a.IdLinea, a.IdTroncal
    HAVING NOT P_Existencias OR SUM(d.Cantidad) > 0 ORDER BY a.IdLinea, a.IdTroncal;
END //

-- Existencias disponibles del artículo en las otras sucursales que pueden surtir a la dada.
CREATE PROCEDURE `ExistenciasDisp.ObtenerParaDistribucion`(P_IdSucursal INT UNSIGNED, P_IdArticulo INT UNSIGNED)
BEGIN
    SELECT IdSucursal, IdArticulo, Cantidad FROM ExistenciasDisp
    WHERE IdArticulo = P_IdArticulo AND IdSucursal <> P_IdSucursal AND Cantidad > 0 ORDER BY IdSucursal;
END //

CREATE PROCEDURE `ExistenciasDisp.ObtenerParaDistribucionDesc`(P_IdSucursal INT UNSIGNED, P_IdArticulo INT UNSIGNED)
BEGIN
    SELECT d.IdSucursal, s.Descripcion AS Sucursal, d.IdArticulo, a.Clave, a.Descripcion, a.IdLinea, a.IdTroncal, d.Cantidad
    FROM ExistenciasDisp d JOIN Articulos a ON a.Id = d.IdArticulo JOIN Sucursales s ON s.Id = d.IdSucursal
    WHERE d.IdArticulo = P_IdArticulo AND d.IdSucursal <> P_IdSucursal AND d.Cantidad > 0 ORDER BY d.IdSucursal;
END //

-- Artículos cuya clave o descripción contiene el texto, con su disponible en la sucursal.
CREATE PROCEDURE `ExistenciasDisp.BuscarPorArticulo`(P_Busqueda VARCHAR(200), P_IdSucursal INT UNSIGNED, P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    CALL `ExistenciasDisp.BuscarPorArticuloConPrecio`(P_Busqueda, P_IdSucursal, 0, P_Pagina, P_Registros);
END //

CREATE PROCEDURE `ExistenciasDisp.BuscarPorArticuloConPrecio`(P_Busqueda VARCHAR(200), P_IdSucursal INT UNSIGNED, P_IdPrecio INT UNSIGNED,
    P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    DECLARE desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, ~0, P_Registros);
    SELECT P_IdSucursal AS IdSucursal, a.Id AS IdArticulo, a.Clave, a.Descripcion, a.IdLinea, a.IdTroncal,
        IFNULL(d.Cantidad, 0) AS Cantidad, p.Precio
    FROM Articulos a
        LEFT JOIN ExistenciasDisp d ON d.IdArticulo = a.Id AND d.IdSucursal = P_IdSucursal
        LEFT JOIN Precios p ON p.IdArticulo = a.Id AND p.IdPrecio = P_IdPrecio
    WHERE a.Clave LIKE CONCAT('%', P_Busqueda, '%') OR a.Descripcion LIKE CONCAT('%', P_Busqueda, '%')
    ORDER BY a.Id LIMIT desde, filas;
END //

-- Disponible para distribución en las otras sucursales, por marca, línea y extensión (0: cualquiera).
CREATE PROCEDURE `ExistenciasDisp.BuscarPorArticuloParaDistribucion`(P_Busqueda VARCHAR(200), P_IdSucursal INT UNSIGNED, P_IdMarca INT UNSIGNED,
    P_IdLinea INT UNSIGNED, P_IdExtension INT UNSIGNED, P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    DECLARE desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, ~0, P_Registros);
    SELECT d.IdSucursal, s.Descripcion AS Sucursal, a.Id AS IdArticulo, a.Clave, a.Descripcion, a.IdLinea, a.IdTroncal, d.Cantidad
    FROM ExistenciasDisp d JOIN Articulos a ON a.Id = d.IdArticulo JOIN Sucursales s ON s.Id = d.IdSucursal
    WHERE d.IdSucursal <> P_IdSucursal AND d.Cantidad > 0
        AND (a.Clave LIKE CONCAT('%', P_Busqueda, '%') OR a.Descripcion LIKE CONCAT('%', P_Busqueda, '%'))
        AND (P_IdMarca = 0 OR a.IdMarca = P_IdMarca) AND (P_IdLinea = 0 OR a.IdLinea = P_IdLinea) AND (P_IdExtension = 0 OR a.IdExtension = P_IdExtension)
    ORDER BY a.Id, d.IdSucursal LIMIT desde, filas;
END //

-- Lo mismo sumado por artículo.
CREATE PROCEDURE `ExistenciasDisp.BuscarPorArticuloParaDistribucionAgrupado`(P_Busqueda VARCHAR(200), P_IdSucursal INT UNSIGNED, P_IdMarca INT UNSIGNED,
    P_IdLinea INT UNSIGNED, P_IdExtension INT UNSIGNED, P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    DECLARE desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, ~0, P_Registros);
    SELECT a.Id AS IdArticulo, a.Clave, a.Descripcion, a.IdLinea, a.IdTroncal, SUM(d.Cantidad) AS Cantidad
    FROM ExistenciasDisp d JOIN Articulos a ON a.Id = d.IdArticulo
    WHERE d.IdSucursal <> P_IdSucursal AND d.Cantidad > 0
        AND (a.Clave LIKE CONCAT('%', P_Busqueda, '%') OR a.Descripcion LIKE CONCAT('%', P_Busqueda, '%'))
        AND (P_IdMarca = 0 OR a.IdMarca = P_IdMarca) AND (P_IdLinea = 0 OR a.IdLinea = P_IdLinea) AND (P_IdExtension = 0 OR a.IdExtension = P_IdExtension)
    GROUP BY a.Id ORDER BY a.Id LIMIT desde, filas;
END //

-- Compras y solicitudes de notas de crédito a proveedores

CREATE PROCEDURE `Compras.ObtenerPorId`(P_Id INT UNSIGNED)
BEGIN
    SELECT Id, IdOrden, IdProveedor, PorcentajeImpuesto FROM Compras WHERE Id = P_Id;
END //

CREATE PROCEDURE `ComprasDetalle.ObtenerPorCompra`(P_IdCompra INT UNSIGNED)
BEGIN
    SELECT Id, IdCompra, IdArticulo, Cantidad, Unitario FROM ComprasDetalle WHERE IdCompra = P_IdCompra ORDER BY Id;
END //

CREATE PROCEDURE `ComprasSolicitudNC.Guardar`(INOUT P_Id INT UNSIGNED, P_IdOrigen INT UNSIGNED, P_IdOrden INT UNSIGNED, P_Fecha DATETIME,
    P_IdProveedor INT UNSIGNED, P_Referencia INT UNSIGNED, P_Observaciones VARCHAR(500), P_PorcentajeImpuesto DECIMAL(6,4),
    P_Impuesto DECIMAL(12,2), P_Importe DECIMAL(12,2), P_TotalArticulos INT UNSIGNED, P_CveOrigen CHAR(1), P_CveStatus CHAR(1), P_Usuario INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO ComprasSolicitudNC (IdOrigen, IdOrden, Fecha, IdProveedor, Referencia, Observaciones, PorcentajeImpuesto, Impuesto, Importe,
            TotalArticulos, CveOrigen, CveStatus, Usuario)
        VALUES (P_IdOrigen, P_IdOrden, P_Fecha, P_IdProveedor, P_Referencia, P_Observaciones, P_PorcentajeImpuesto, P_Impuesto, P_Importe,
            P_TotalArticulos, P_CveOrigen, P_CveStatus, P_Usuario);
        SET P_Id = LAST_INSERT_ID();
    ELSE
        UPDATE ComprasSolicitudNC SET IdOrigen = P_IdOrigen, IdOrden = P_IdOrden, Fecha = P_Fecha, IdProveedor = P_IdProveedor,
            Referencia = P_Referencia, Observaciones = P_Observaciones, PorcentajeImpuesto = P_PorcentajeImpuesto, Impuesto = P_Impuesto,
            Importe = P_Importe, TotalArticulos = P_TotalArticulos, CveOrigen = P_CveOrigen, CveStatus = P_CveStatus, Usuario = P_Usuario
        WHERE Id = P_Id;
    END IF;
END //

CREATE PROCEDURE `ComprasSolicitudNCDetalle.Guardar`(INOUT P_Id INT UNSIGNED, P_IdSolicitud INT UNSIGNED, P_IdArticulo INT UNSIGNED,
    P_Cantidad INT UNSIGNED, P_Unitario DECIMAL(12,2), P_Impuesto DECIMAL(12,2), P_Importe DECIMAL(12,2), P_IdMotivoCambio INT UNSIGNED,
    P_CveStatus CHAR(1), P_Usuario INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO ComprasSolicitudNCDetalle (IdSolicitud, IdArticulo, Cantidad, Unitario, Impuesto, Importe, IdMotivoCambio, CveStatus, Usuario)
        VALUES (P_IdSolicitud, P_IdArticulo, P_Cantidad, P_Unitario, P_Impuesto, P_Importe, P_IdMotivoCambio, P_CveStatus, P_Usuario);
        SET P_Id = LAST_INSERT_ID();
    ELSE
        UPDATE ComprasSolicitudNCDetalle SET IdSolicitud = P_IdSolicitud, IdArticulo = P_IdArticulo, Cantidad = P_Cantidad, Unitario = P_Unitario,
            Impuesto = P_Impuesto, Importe = P_Importe, IdMotivoCambio = P_IdMotivoCambio, CveStatus = P_CveStatus, Usuario = P_Usuario
        WHERE Id = P_Id;
    END IF;
END //

-- Los movimientos físicos que tienen solicitud de nota de crédito (la de su compra, con su artículo).
CREATE PROCEDURE `ComprasSolicitudNC.Obtener`(P_CveOrigen CHAR(1), P_IdOrigen INT UNSIGNED, P_CveTipo CHAR(1), P_CveMotivo CHAR(1),
    P_IdArticulo INT UNSIGNED, P_IdSucursal INT UNSIGNED, P_IdSucursalRef INT UNSIGNED, P_FechaInicial DATETIME, P_FechaFinal DATETIME,
    P_CveStatus CHAR(1), P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    CALL `KardexFisico.Buscar`(P_CveOrigen, P_IdOrigen, P_CveTipo, P_CveMotivo, P_IdArticulo, P_IdSucursal, P_IdSucursalRef,
        P_FechaInicial, P_FechaFinal, P_CveStatus, TRUE, P_Pagina, P_Registros);
END //

-- Reporte de artículos especiales y peticiones especiales entre sucursales

-- Reconstruye ExistenciasEspeciales: por sucursal y artículo especial, su disponible y lo que las peticiones abiertas le piden.
CREATE PROCEDURE `EjecutarUnionTabla`()
BEGIN
    DELETE FROM ExistenciasEspeciales;
    INSERT INTO ExistenciasEspeciales
    SELECT s.Id, s.Descripcion, a.Id, a.Clave, a.Descripcion, a.IdLinea, a.Categoria, a.CveTipo, IFNULL(d.Cantidad, 0),
        (SELECT IFNULL(SUM(p.Cantidad), 0) FROM PeticionesEspeciales p WHERE p.IdArticulo = a.Id AND p.IdSucOrigen = s.Id AND p.CveStatus <> 'B')
    FROM Articulos a JOIN Sucursales s LEFT JOIN ExistenciasDisp d ON d.IdSucursal = s.Id AND d.IdArticulo = a.Id
    WHERE a.CveTipo <> 'N';
END //

CREATE PROCEDURE `Reportes.AlmacenExistenciasDispPorSucursalEspeciales`(P_IdLinea INT UNSIGNED, P_CveTipo CHAR(1), P_IdUsuario INT UNSIGNED,
    P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    DECLARE desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, ~0, P_Registros);
    SELECT * FROM ExistenciasEspeciales WHERE (P_IdLinea = 0 OR IdLinea = P_IdLinea) AND CveTipo = P_CveTipo
    ORDER BY IdArticulo, IdSucursal LIMIT desde, filas;
END //

CREATE PROCEDURE `Categorias.Obtener`()
BEGIN
    SELECT DISTINCT Categoria FROM ExistenciasEspeciales ORDER BY Categoria;
END //

CREATE PROCEDURE `Reportes.AlmacenExistenciasDispPorSucursalArticuloEspeciales`(P_CveTipo CHAR(1), P_IdArticulo INT UNSIGNED, P_CveStatus CHAR(1),
    P_IdUsuario INT UNSIGNED, P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    DECLARE desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, ~0, P_Registros);
    SELECT e.* FROM ExistenciasEspeciales e JOIN Articulos a ON a.Id = e.IdArticulo AND a.CveStatus = P_CveStatus
    WHERE e.IdArticulo = P_IdArticulo AND e.CveTipo = P_CveTipo ORDER BY e.IdSucursal LIMIT desde, filas;
END //

-- Guarda una petición (P_Id 0 la inserta, si no actualiza esa) y la regresa; sin empleado conserva el que tenía.
CREATE PROCEDURE `Reportes.GuardarPeticionesEspeciales`(P_Id INT UNSIGNED, P_IdArticulo INT UNSIGNED, P_IdSucDestino INT UNSIGNED,
    P_IdSucOrigen INT UNSIGNED, P_Cantidad INT UNSIGNED, P_IdPersonal INT UNSIGNED, P_CveStatus CHAR(1), P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    IF P_Id = 0 THEN
        INSERT INTO PeticionesEspeciales (IdArticulo, IdSucDestino, IdSucOrigen, Cantidad, IdPersonal, CveStatus)
            VALUES (P_IdArticulo, P_IdSucDestino, P_IdSucOrigen, P_Cantidad, P_IdPersonal, P_CveStatus);
        SET P_Id = LAST_INSERT_ID();
    ELSE
        UPDATE PeticionesEspeciales SET IdArticulo = P_IdArticulo, IdSucDestino = P_IdSucDestino, IdSucOrigen = P_IdSucOrigen,
            Cantidad = P_Cantidad, IdPersonal = IFNULL(P_IdPersonal, IdPersonal), CveStatus = P_CveStatus
        WHERE Id = P_Id;
    END IF;
    SELECT * FROM PeticionesEspeciales WHERE Id = P_Id;
END //

-- Da de baja (P_CveStatus) las peticiones del artículo entre esas sucursales y las regresa.
CREATE PROCEDURE `Reportes.buscarDisponibleArticulosEspecialesBaja`(P_IdSucDestino INT UNSIGNED, P_IdSucOrigen INT UNSIGNED, P_IdArticulo INT UNSIGNED,
    P_CveStatus CHAR(1), P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    DECLARE desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, ~0, P_Registros);
    UPDATE PeticionesEspeciales SET CveStatus = P_CveStatus
    WHERE IdSucDestino = P_IdSucDestino AND IdSucOrigen = P_IdSucOrigen AND IdArticulo = P_IdArticulo;
    SELECT * FROM PeticionesEspeciales
    WHERE IdSucDestino = P_IdSucDestino AND IdSucOrigen = P_IdSucOrigen AND IdArticulo = P_IdArticulo AND CveStatus = P_CveStatus
    ORDER BY Id LIMIT desde, filas;
END //

-- Confirma las peticiones nuevas del artículo entre esas sucursales y regresa las que existen.
CREATE PROCEDURE `Peticiones.SelectConfirmarExistPeticionEsp`(P_IdArticulo INT UNSIGNED, P_IdSucDestino INT UNSIGNED, P_IdSucOrigen INT UNSIGNED,
    P_Pagina INT UNSIGNED, P_Registros INT UNSIGNED)
BEGIN
    DECLARE desde BIGINT UNSIGNED DEFAULT P_Pagina * P_Registros;
    DECLARE filas BIGINT UNSIGNED DEFAULT IF(P_Registros = 0, ~0, P_Registros);
    UPDATE PeticionesEspeciales SET CveStatus = 'C'
    WHERE IdArticulo = P_IdArticulo AND IdSucDestino = P_IdSucDestino AND IdSucOrigen = P_IdSucOrigen AND CveStatus = 'N';
    SELECT * FROM PeticionesEspeciales WHERE IdArticulo = P_IdArticulo AND IdSucDestino = P_IdSucDestino AND IdSucOrigen = P_IdSucOrigen
    ORDER BY Id LIMIT desde, filas;
END //

DELIMITER ;
