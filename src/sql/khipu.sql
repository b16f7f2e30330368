-- Database of VigiaKhipu: tables, one function for each procedure the program calls, and the
-- reference data the Configuraciones tab lists. PostgreSQL dialect, served to the program
-- through the SQL Server stand-in of stubs/ (an RPC calls the function of the same name with
-- named arguments; an output parameter takes the result column of its name).

CREATE TABLE KhipuConfiguracion (
    id serial PRIMARY KEY,
    RutEmpresa text NOT NULL,
    Instancia integer NOT NULL,
    Dia integer NOT NULL,
    Horas text NOT NULL,
    OnDemant boolean NOT NULL,
    Habilitado boolean NOT NULL,
    Currency text NOT NULL,
    BookingDateStart text NOT NULL,
    BookingDateEnd text NOT NULL,
    Cuenta text NOT NULL,
    Metodo text NOT NULL
);

CREATE TABLE KhipuEstadoVigia (
    Instancia integer PRIMARY KEY,
    EstadoVigia integer NOT NULL
);

-- Encrypted account link of each company (RUT as 12.345.678-9) and account.
CREATE TABLE KhipuAccountLink (
    RutEmpresa text NOT NULL,
    Cuenta text NOT NULL,
    Account text NOT NULL,
    PRIMARY KEY (RutEmpresa, Cuenta)
);

-- Movements downloaded by the web service (RUT without dots or dash).
CREATE TABLE KhipuMovimientos (
    id serial PRIMARY KEY,
    RutEmpresa text NOT NULL,
    Cuenta text NOT NULL,
    Metodo text NOT NULL,
    Fecha date NOT NULL,
    Monto numeric NOT NULL
);

CREATE TABLE KhipuHoras (Horas text PRIMARY KEY);
CREATE TABLE KhipuCurrency (Currency text PRIMARY KEY);
CREATE TABLE KhipuMetodos (Metodo text PRIMARY KEY);

INSERT INTO KhipuHoras
SELECT to_char(hora, 'HH24:MI:SS') FROM generate_series(timestamp '2000-01-01 00:00', timestamp '2000-01-01 23:59', interval '1 minute') hora;

INSERT INTO KhipuCurrency VALUES ('CLP'), ('USD'), ('EUR');

INSERT INTO KhipuMetodos VALUES
    ('BciBookedRangeTransactionsPersonal'),
    ('KhipuChileBookedRangeTransactions'),
    ('KhipuChilePendingCurrentDayBalances'),
    ('KhipuChilePendingCurrentTransactions'),
    ('KhipuSantanderBookedRangeTransactions'),
    ('KhipuSantanderPendingCurrentBalances'),
    ('KhipuSantanderPendingCurrentTransactions'),
    ('KhipuScotiabankBookedRangeTransactions'),
    ('KhipuScotiabankPendingCurrentBalances'),
    ('KhipuScotiabankPendingCurrentTransactions'),
    ('KhipuInternacionalBookedRangeTransactions'),
    ('KhipuInternacionalPendingCurrentBalances'),
    ('KhipuInternacionalPendingCurrentTransactions');

-- The functions refer to their arguments as $1, $2... so that no argument is taken for a column
-- of the same name.

CREATE FUNCTION sp_khipuAccountLinkSelect(Rutempresa text, Cuenta text)
RETURNS TABLE (ACCOUNT text) LANGUAGE sql AS $$
    SELECT Account FROM KhipuAccountLink WHERE RutEmpresa = $1 AND Cuenta = $2
$$;

CREATE FUNCTION sp_KhipuEliminarRegistros(Rutempresa text, Cuenta text, metodo text, FechaInicial date, FechaFinal date)
RETURNS TABLE (Eliminados integer) LANGUAGE sql AS $$
    WITH eliminados AS (
        DELETE FROM KhipuMovimientos
        WHERE RutEmpresa = $1 AND Cuenta = $2 AND Metodo = $3 AND Fecha BETWEEN $4 AND $5
        RETURNING 1)
    SELECT count(*)::integer FROM eliminados
$$;

CREATE FUNCTION sp_KhipuEstadoVigiaSelect(instancia integer)
RETURNS TABLE (EstadoVigia integer) LANGUAGE sql AS $$
    SELECT EstadoVigia FROM KhipuEstadoVigia WHERE Instancia = $1
$$;

CREATE FUNCTION sp_KhipuEstadoVigiaUpsert(estado integer, instancia integer)
RETURNS TABLE (mensaje text) LANGUAGE plpgsql AS $$
BEGIN
    UPDATE KhipuEstadoVigia e SET EstadoVigia = $1 WHERE e.Instancia = $2;
    IF FOUND THEN
        RETURN QUERY SELECT 'Actualizado';
    ELSE
        INSERT INTO KhipuEstadoVigia (Instancia, EstadoVigia) VALUES ($2, $1);
        RETURN QUERY SELECT 'Insertado';
    END IF;
END
$$;

CREATE FUNCTION sp_KhipuActualizarEstadoVigia(estado integer, instancia integer)
RETURNS TABLE (mensaje text) LANGUAGE sql AS $$
    UPDATE KhipuEstadoVigia SET EstadoVigia = $1 WHERE Instancia = $2 RETURNING 'Actualizado'
$$;

CREATE FUNCTION KhipuHorasSelect(VALOR integer, HORA integer)
RETURNS TABLE (Horas text) LANGUAGE sql AS $$
    SELECT Horas FROM KhipuHoras ORDER BY Horas
$$;

CREATE FUNCTION sp_khipuMetodosSelect(VALOR integer, METODO integer)
RETURNS TABLE (Metodo text) LANGUAGE sql AS $$
    SELECT Metodo FROM KhipuMetodos ORDER BY Metodo
$$;

CREATE FUNCTION KhipuConfiguracionSelect(instancia integer)
RETURNS TABLE (id integer, RutEmpresa text, Dia integer, Horas text, OnDemant boolean, Habilitado boolean, Currency text,
               BookingDateStart text, BookingDateEnd text, Cuenta text, Metodo text) LANGUAGE sql AS $$
    SELECT c.id, c.RutEmpresa, c.Dia, c.Horas, c.OnDemant, c.Habilitado, c.Currency, c.BookingDateStart, c.BookingDateEnd, c.Cuenta, c.Metodo
    FROM KhipuConfiguracion c WHERE c.Instancia = $1 ORDER BY c.id
$$;

-- Updates the row with that id, else inserts a new one; answers Updated or Inserted.
CREATE FUNCTION sp_KhipuConfiguracionUpsert(id integer, RutEmpresa text, Instancia integer, Dia integer, Horas text, OnDemant boolean,
                                            Habilitado boolean, Currency text, BookingDateStart text, BookingDateEnd text, Cuenta text, Metodo text)
RETURNS TABLE (Resultado text) LANGUAGE plpgsql AS $$
BEGIN
    UPDATE KhipuConfiguracion c
    SET RutEmpresa = $2, Instancia = $3, Dia = $4, Horas = $5, OnDemant = $6, Habilitado = $7, Currency = $8,
        BookingDateStart = $9, BookingDateEnd = $10, Cuenta = $11, Metodo = $12
    WHERE c.id = $1;
    IF FOUND THEN
        RETURN QUERY SELECT 'Updated';
    ELSE
        INSERT INTO KhipuConfiguracion (RutEmpresa, Instancia, Dia, Horas, OnDemant, Habilitado, Currency, BookingDateStart, BookingDateEnd, Cuenta, Metodo)
        VALUES ($2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12);
        RETURN QUERY SELECT 'Inserted';
    END IF;
END
$$;

CREATE FUNCTION sp_DeleteKhipuConfiguration(cuenta text, instancia integer, metodo text)
RETURNS TABLE (id integer) LANGUAGE sql AS $$
    DELETE FROM KhipuConfiguracion c WHERE c.Cuenta = $1 AND c.Instancia = $2 AND c.Metodo = $3 RETURNING c.id
$$;

CREATE FUNCTION sp_KhipuConfiguracionDelete(id integer)
RETURNS TABLE (id integer) LANGUAGE sql AS $$
    DELETE FROM KhipuConfiguracion c WHERE c.id = $1 RETURNING c.id
$$;

-- The enabled subscriptions of the instance and weekday whose hour falls in the minute of HoraInicial.
CREATE FUNCTION sp_khipuConsultaVigia(HoraInicial text, Dia integer, Instancia integer)
RETURNS TABLE (RutEmpresa text, BookingDateStart text, BookingDateEnd text, Currency text, Cuenta text, Metodo text) LANGUAGE sql AS $$
    SELECT c.RutEmpresa, c.BookingDateStart, c.BookingDateEnd, c.Currency, c.Cuenta, c.Metodo
    FROM KhipuConfiguracion c
    WHERE c.Habilitado AND c.Instancia = $3 AND c.Dia = $2 AND left(c.Horas, 5) = left($1, 5)
    ORDER BY c.id
$$;
