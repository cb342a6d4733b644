-- Tables and stored procedures that the CapaDatos classes call. Safe to load again: no row is lost.

CREATE TABLE IF NOT EXISTS usuarios (
    IdUsuario INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
    Nombre VARCHAR(255) NOT NULL,
    Alias VARCHAR(100) NOT NULL UNIQUE,
    Contrasenia CHAR(64) NOT NULL,
    IdUsuarioAlta INT UNSIGNED NULL,
    Falta DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- Contrasenia holds SHA2(password, 256); the row comes back only when alias and hash match.
CREATE OR REPLACE PROCEDURE SP_Usuario_Autenticar(IN p_Alias VARCHAR(100), IN p_Contrasenia VARCHAR(255))
BEGIN
    SELECT IdUsuario, Nombre, Alias, IdUsuarioAlta, Falta
    FROM usuarios
    WHERE Alias = p_Alias AND Contrasenia = SHA2(p_Contrasenia, 256);
END //

DELIMITER ;
