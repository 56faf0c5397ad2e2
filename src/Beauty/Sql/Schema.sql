-- Beauty schema (PostgreSQL 13+): applied to an empty database by Beauty.Schema.Apply.
-- Ids are uuid; a device is known by the code the app sends (X-Device-Id); dates are local wall-clock times.
create schema beauty;

create table beauty.users (
    id uuid primary key default gen_random_uuid(),
    phone text unique,
    name text,
    surname text,
    male boolean not null default false,
    time_zone interval,
    is_master boolean not null default false);

create table beauty.devices (
    id uuid primary key default gen_random_uuid(),
    code text not null unique,
    user_id uuid references beauty.users (id),
    fcm_token text,
    updated_at timestamp not null default localtimestamp);

create table beauty.categories (
    id uuid primary key default gen_random_uuid(),
    master_id uuid not null references beauty.users (id),
    name text not null,
    description text);

create table beauty.service_groups (
    id uuid primary key default gen_random_uuid(),
    category_id uuid not null references beauty.categories (id) on delete cascade,
    name text not null,
    description text);

create table beauty.services (
    id uuid primary key default gen_random_uuid(),
    group_id uuid not null references beauty.service_groups (id) on delete cascade,
    name text not null,
    description text,
    information text,
    price real not null,
    duration interval not null);

create table beauty.master_services (
    id uuid primary key default gen_random_uuid(),
    master_id uuid not null references beauty.users (id),
    service_id uuid not null references beauty.services (id) on delete cascade,
    active boolean not null default true,
    unique (master_id, service_id));

create table beauty.contacts (
    id uuid primary key default gen_random_uuid(),
    master_id uuid not null references beauty.users (id),
    user_id uuid not null references beauty.users (id),
    alias text,
    comment text,
    black_list boolean not null default false,
    unique (master_id, user_id));

create table beauty.slots (
    id uuid primary key default gen_random_uuid(),
    master_id uuid not null references beauty.users (id),
    date_start timestamp not null,
    date_end timestamp not null,
    active boolean not null default true,
    check (date_end >= date_start));

create table beauty.booking_carts (
    id uuid primary key default gen_random_uuid(),
    master_id uuid not null references beauty.users (id),
    client_id uuid not null references beauty.users (id),
    slot_id uuid references beauty.slots (id) on delete set null,
    date_start timestamp not null,
    duration interval not null,
    price real not null default 0,
    active boolean not null default true);

create table beauty.booking_services (
    id uuid primary key default gen_random_uuid(),
    booking_cart_id uuid not null references beauty.booking_carts (id) on delete cascade,
    service_id uuid references beauty.services (id) on delete set null,
    name text not null,
    price real not null,
    duration interval not null);

create table beauty.rendered_carts (
    id uuid primary key default gen_random_uuid(),
    booking_cart_id uuid references beauty.booking_carts (id) on delete set null,
    master_id uuid not null references beauty.users (id),
    client_id uuid not null references beauty.users (id),
    date_start timestamp not null,
    duration interval not null,
    price real not null default 0,
    comment text);

create table beauty.rendered_services (
    id uuid primary key default gen_random_uuid(),
    rendered_cart_id uuid not null references beauty.rendered_carts (id) on delete cascade,
    service_id uuid references beauty.services (id) on delete set null,
    name text not null,
    price real not null,
    duration interval not null);
