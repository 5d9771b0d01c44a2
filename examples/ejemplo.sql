-- El empleado del ejemplo con el permiso de mover existencias, una sucursal y un artículo.
INSERT IGNORE INTO Personal (Usuario, Nombre) VALUES ('ejemplo', 'Empleado del ejemplo');
INSERT IGNORE INTO PersonalPermisos SELECT Id, 'ALMACEN_MOVER_EXISTENCIAS' FROM Personal WHERE Usuario = 'ejemplo';
INSERT IGNORE INTO Sucursales VALUES (1, 'Matriz');
INSERT IGNORE INTO Articulos (Id, Clave, Descripcion) VALUES (1, 'MAR-01', 'Martillo');
