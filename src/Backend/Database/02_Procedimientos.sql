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

-- Existencias (trabajo 1)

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

DELIMITER ;
