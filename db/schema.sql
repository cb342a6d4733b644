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

CREATE TABLE IF NOT EXISTS filiaciones (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    RFC VARCHAR(255) NULL,
    A_PAT VARCHAR(255) NULL,
    A_MAT VARCHAR(255) NULL,
    NOM VARCHAR(255) NULL,
    CURP VARCHAR(255) NULL,
    CVEPRE VARCHAR(255) NULL,
    DESDE VARCHAR(255) NULL,
    HASTA VARCHAR(255) NULL,
    ST VARCHAR(255) NULL,
    MOT VARCHAR(255) NULL,
    ING_SEP VARCHAR(255) NULL,
    ING_SUBUNI VARCHAR(255) NULL,
    FRI VARCHAR(255) NULL,
    NS VARCHAR(255) NULL,
    NP VARCHAR(255) NULL,
    CT VARCHAR(255) NULL,
    UD VARCHAR(255) NULL,
    MUN VARCHAR(255) NULL,
    GRAD_EST VARCHAR(255) NULL,
    NSS VARCHAR(255) NULL,
    DIRECCION VARCHAR(255) NULL,
    COLONIA VARCHAR(255) NULL,
    LOCALIDAD VARCHAR(255) NULL,
    DOMX VARCHAR(255) NULL,
    COD01 VARCHAR(255) NULL,
    NEWFLD VARCHAR(255) NULL,
    COD02 VARCHAR(255) NULL,
    NEWFLD1 VARCHAR(255) NULL,
    COD03 VARCHAR(255) NULL,
    FONE VARCHAR(255) NULL,
    ACT_PLZ VARCHAR(255) NULL,
    ACT_RFC VARCHAR(255) NULL,
    ANT_LIC VARCHAR(255) NULL
);
-- A table made before the key was added gets it here.
ALTER TABLE filiaciones ADD COLUMN IF NOT EXISTS Id INT AUTO_INCREMENT PRIMARY KEY FIRST;

CREATE OR REPLACE PROCEDURE SP_Filiaciones_Vaciar()
    TRUNCATE TABLE filiaciones;

CREATE TABLE IF NOT EXISTS Analitico (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    RFC VARCHAR(255) NULL,
    A_PAT VARCHAR(255) NULL,
    A_MAT VARCHAR(255) NULL,
    NOM VARCHAR(255) NULL,
    CURP VARCHAR(255) NULL,
    CVEPRE VARCHAR(255) NULL,
    DESDE VARCHAR(255) NULL,
    HASTA VARCHAR(255) NULL,
    ST VARCHAR(255) NULL,
    MOT VARCHAR(255) NULL,
    ING_SEP VARCHAR(255) NULL,
    ING_SUBUNI VARCHAR(255) NULL,
    FRI VARCHAR(255) NULL,
    NS VARCHAR(255) NULL,
    NP VARCHAR(255) NULL,
    CT VARCHAR(255) NULL,
    UD VARCHAR(255) NULL,
    MUN VARCHAR(255) NULL,
    GRAD_EST VARCHAR(255) NULL,
    NSS VARCHAR(255) NULL,
    DIRECCION VARCHAR(255) NULL,
    COLONIA VARCHAR(255) NULL,
    LOCALIDAD VARCHAR(255) NULL,
    DOMX VARCHAR(255) NULL,
    COD01 VARCHAR(255) NULL,
    NEWFLD VARCHAR(255) NULL,
    COD02 VARCHAR(255) NULL,
    NEWFLD1 VARCHAR(255) NULL,
    COD03 VARCHAR(255) NULL,
    FONE VARCHAR(255) NULL,
    ACT_PLZ VARCHAR(255) NULL,
    ACT_RFC VARCHAR(255) NULL,
    ANT_LIC VARCHAR(255) NULL
);

DELIMITER //

-- Count and page share one filter: the columns joined by CONCAT_WS, so that a NULL column drops
-- nothing; an empty p_search matches every row.
CREATE OR REPLACE PROCEDURE sp_Analitico_Count(IN p_search VARCHAR(255), OUT p_total INT)
BEGIN
    SELECT COUNT(*) INTO p_total FROM Analitico
    WHERE CONCAT_WS(' ', RFC, A_PAT, A_MAT, NOM, CURP, CVEPRE, DESDE, HASTA, ST, MOT, ING_SEP, ING_SUBUNI, FRI, NS,
        NP, CT, UD, MUN, GRAD_EST, NSS, DIRECCION, COLONIA, LOCALIDAD, DOMX, COD01, NEWFLD, COD02,
        NEWFLD1, COD03, FONE, ACT_PLZ, ACT_RFC, ANT_LIC) LIKE CONCAT('%', p_search, '%');
END //

CREATE OR REPLACE PROCEDURE sp_Analitico_SelectAll(IN p_offset INT, IN p_limit INT, IN p_search VARCHAR(255))
BEGIN
    SELECT Id, RFC, A_PAT, A_MAT, NOM, CURP, CVEPRE, DESDE, HASTA, ST, MOT, ING_SEP, ING_SUBUNI, FRI, NS,
        NP, CT, UD, MUN, GRAD_EST, NSS, DIRECCION, COLONIA, LOCALIDAD, DOMX, COD01, NEWFLD, COD02,
        NEWFLD1, COD03, FONE, ACT_PLZ, ACT_RFC, ANT_LIC
    FROM Analitico
    WHERE CONCAT_WS(' ', RFC, A_PAT, A_MAT, NOM, CURP, CVEPRE, DESDE, HASTA, ST, MOT, ING_SEP, ING_SUBUNI, FRI, NS,
        NP, CT, UD, MUN, GRAD_EST, NSS, DIRECCION, COLONIA, LOCALIDAD, DOMX, COD01, NEWFLD, COD02,
        NEWFLD1, COD03, FONE, ACT_PLZ, ACT_RFC, ANT_LIC) LIKE CONCAT('%', p_search, '%')
    ORDER BY Id
    LIMIT p_limit OFFSET p_offset;
END //

CREATE OR REPLACE PROCEDURE sp_Analitico_Update(
    IN p_Id INT,
    IN p_RFC VARCHAR(255),
    IN p_A_PAT VARCHAR(255),
    IN p_A_MAT VARCHAR(255),
    IN p_NOM VARCHAR(255),
    IN p_CURP VARCHAR(255),
    IN p_CVEPRE VARCHAR(255),
    IN p_DESDE VARCHAR(255),
    IN p_HASTA VARCHAR(255),
    IN p_ST VARCHAR(255),
    IN p_MOT VARCHAR(255),
    IN p_ING_SEP VARCHAR(255),
    IN p_ING_SUBUNI VARCHAR(255),
    IN p_FRI VARCHAR(255),
    IN p_NS VARCHAR(255),
    IN p_NP VARCHAR(255),
    IN p_CT VARCHAR(255),
    IN p_UD VARCHAR(255),
    IN p_MUN VARCHAR(255),
    IN p_GRAD_EST VARCHAR(255),
    IN p_NSS VARCHAR(255),
    IN p_DIRECCION VARCHAR(255),
    IN p_COLONIA VARCHAR(255),
    IN p_LOCALIDAD VARCHAR(255),
    IN p_DOMX VARCHAR(255),
    IN p_COD01 VARCHAR(255),
    IN p_NEWFLD VARCHAR(255),
    IN p_COD02 VARCHAR(255),
    IN p_NEWFLD1 VARCHAR(255),
    IN p_COD03 VARCHAR(255),
    IN p_FONE VARCHAR(255),
    IN p_ACT_PLZ VARCHAR(255),
    IN p_ACT_RFC VARCHAR(255),
    IN p_ANT_LIC VARCHAR(255))
BEGIN
    UPDATE Analitico SET
        RFC = p_RFC,
        A_PAT = p_A_PAT,
        A_MAT = p_A_MAT,
        NOM = p_NOM,
        CURP = p_CURP,
        CVEPRE = p_CVEPRE,
        DESDE = p_DESDE,
        HASTA = p_HASTA,
        ST = p_ST,
        MOT = p_MOT,
        ING_SEP = p_ING_SEP,
        ING_SUBUNI = p_ING_SUBUNI,
        FRI = p_FRI,
        NS = p_NS,
        NP = p_NP,
        CT = p_CT,
        UD = p_UD,
        MUN = p_MUN,
        GRAD_EST = p_GRAD_EST,
        NSS = p_NSS,
        DIRECCION = p_DIRECCION,
        COLONIA = p_COLONIA,
        LOCALIDAD = p_LOCALIDAD,
        DOMX = p_DOMX,
        COD01 = p_COD01,
        NEWFLD = p_NEWFLD,
        COD02 = p_COD02,
        NEWFLD1 = p_NEWFLD1,
        COD03 = p_COD03,
        FONE = p_FONE,
        ACT_PLZ = p_ACT_PLZ,
        ACT_RFC = p_ACT_RFC,
        ANT_LIC = p_ANT_LIC
    WHERE Id = p_Id;
END //

CREATE OR REPLACE PROCEDURE sp_Analitico_Delete(IN p_Id INT)
BEGIN
    DELETE FROM Analitico WHERE Id = p_Id;
END //

DELIMITER ;

CREATE TABLE IF NOT EXISTS Map (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Ramo VARCHAR(255) NULL,
    ClaveUR VARCHAR(255) NULL,
    CodigoCategoria VARCHAR(255) NULL,
    Modelo VARCHAR(255) NULL,
    Nivel VARCHAR(255) NULL,
    CodigoPlaza VARCHAR(255) NULL,
    ClaveCentroTrabajo VARCHAR(255) NULL,
    ZonaEconomica VARCHAR(255) NULL,
    Contratacion VARCHAR(255) NULL,
    TipoPlaza VARCHAR(255) NULL,
    Cantidad VARCHAR(255) NULL,
    TipoTransaccion VARCHAR(255) NULL,
    Estatus VARCHAR(255) NULL,
    Fecha VARCHAR(255) NULL,
    EfectoDesde VARCHAR(255) NULL
);

DELIMITER //

-- Count and page share one filter: the columns joined by CONCAT_WS, so that a NULL column drops
-- nothing; an empty p_search matches every row.
CREATE OR REPLACE PROCEDURE sp_Map_Count(IN p_search VARCHAR(255), OUT p_total INT)
BEGIN
    SELECT COUNT(*) INTO p_total FROM Map
    WHERE CONCAT_WS(' ', Ramo, ClaveUR, CodigoCategoria, Modelo, Nivel, CodigoPlaza, ClaveCentroTrabajo,
        ZonaEconomica, Contratacion, TipoPlaza, Cantidad, TipoTransaccion, Estatus, Fecha,
        EfectoDesde) LIKE CONCAT('%', p_search, '%');
END //

CREATE OR REPLACE PROCEDURE sp_Map_SelectAll(IN p_offset INT, IN p_limit INT, IN p_search VARCHAR(255))
BEGIN
    SELECT Id, Ramo, ClaveUR, CodigoCategoria, Modelo, Nivel, CodigoPlaza, ClaveCentroTrabajo,
        ZonaEconomica, Contratacion, TipoPlaza, Cantidad, TipoTransaccion, Estatus, Fecha,
        EfectoDesde
    FROM Map
    WHERE CONCAT_WS(' ', Ramo, ClaveUR, CodigoCategoria, Modelo, Nivel, CodigoPlaza, ClaveCentroTrabajo,
        ZonaEconomica, Contratacion, TipoPlaza, Cantidad, TipoTransaccion, Estatus, Fecha,
        EfectoDesde) LIKE CONCAT('%', p_search, '%')
    ORDER BY Id
    LIMIT p_limit OFFSET p_offset;
END //

DELIMITER ;

CREATE TABLE IF NOT EXISTS Mdp (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Numero VARCHAR(255) NULL,
    EntidadFederativa VARCHAR(255) NULL,
    CURP VARCHAR(255) NULL,
    RFC VARCHAR(255) NULL,
    Nombre VARCHAR(255) NULL,
    CodigoPostal VARCHAR(255) NULL,
    ClavePlaza VARCHAR(255) NULL,
    EstatusActualPlaza VARCHAR(255) NULL,
    EstatusNombramiento VARCHAR(255) NULL,
    Movimiento VARCHAR(255) NULL,
    CodigoMovimiento VARCHAR(255) NULL,
    AltaVigente VARCHAR(255) NULL,
    Descripcion VARCHAR(255) NULL,
    FechaInicial VARCHAR(255) NULL,
    FechaFinal VARCHAR(255) NULL,
    FechaBaja VARCHAR(255) NULL,
    Regimen VARCHAR(255) NULL,
    TicketMAI VARCHAR(255) NULL,
    FolioRegistroExcepcion VARCHAR(255) NULL,
    RegistroExtemporaneo VARCHAR(255) NULL,
    FechaRegistro VARCHAR(255) NULL
);

DELIMITER //

-- Count and page share one filter: the columns joined by CONCAT_WS, so that a NULL column drops
-- nothing; an empty p_search matches every row.
CREATE OR REPLACE PROCEDURE sp_Mdp_Count(IN p_search VARCHAR(255), OUT p_total INT)
BEGIN
    SELECT COUNT(*) INTO p_total FROM Mdp
    WHERE CONCAT_WS(' ', Numero, EntidadFederativa, CURP, RFC, Nombre, CodigoPostal, ClavePlaza, EstatusActualPlaza,
        EstatusNombramiento, Movimiento, CodigoMovimiento, AltaVigente, Descripcion, FechaInicial,
        FechaFinal, FechaBaja, Regimen, TicketMAI, FolioRegistroExcepcion, RegistroExtemporaneo,
        FechaRegistro) LIKE CONCAT('%', p_search, '%');
END //

CREATE OR REPLACE PROCEDURE sp_Mdp_SelectAll(IN p_offset INT, IN p_limit INT, IN p_search VARCHAR(255))
BEGIN
    SELECT Id, Numero, EntidadFederativa, CURP, RFC, Nombre, CodigoPostal, ClavePlaza, EstatusActualPlaza,
        EstatusNombramiento, Movimiento, CodigoMovimiento, AltaVigente, Descripcion, FechaInicial,
        FechaFinal, FechaBaja, Regimen, TicketMAI, FolioRegistroExcepcion, RegistroExtemporaneo,
        FechaRegistro
    FROM Mdp
    WHERE CONCAT_WS(' ', Numero, EntidadFederativa, CURP, RFC, Nombre, CodigoPostal, ClavePlaza, EstatusActualPlaza,
        EstatusNombramiento, Movimiento, CodigoMovimiento, AltaVigente, Descripcion, FechaInicial,
        FechaFinal, FechaBaja, Regimen, TicketMAI, FolioRegistroExcepcion, RegistroExtemporaneo,
        FechaRegistro) LIKE CONCAT('%', p_search, '%')
    ORDER BY Id
    LIMIT p_limit OFFSET p_offset;
END //

DELIMITER ;
