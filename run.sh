#!/usr/bin/env bash
# 构建并启动 VALRELIO Web：MariaDB、fastcgi-mono-server4、nginx。./run.sh reset 重建数据库。
set -euo pipefail
cd "$(dirname "$0")"
TOP=$(pwd)
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-$((PORT + 1))}
SITE="$TOP/src/Workflow/Workflow.Web"
RUN="$TOP/.run/$PORT"

dotnet build VALRELIO.Web.csproj -nologo -v q

if ! mysqladmin ping --silent > /dev/null 2>&1; then
    service mariadb start
fi
if [ "${1:-}" = "reset" ] || [ -z "$(mysql -N -e "SHOW DATABASES LIKE 'valrelio'")" ]; then
    mysql -e "DROP DATABASE IF EXISTS valrelio; CREATE DATABASE valrelio CHARACTER SET utf8mb4;
        CREATE USER IF NOT EXISTS 'valrelio'@'localhost' IDENTIFIED BY 'valrelio';
        CREATE USER IF NOT EXISTS 'valrelio'@'127.0.0.1' IDENTIFIED BY 'valrelio';
        GRANT ALL ON valrelio.* TO 'valrelio'@'localhost'; GRANT ALL ON valrelio.* TO 'valrelio'@'127.0.0.1';"
    for f in db/schema.sql stubs/*/*.sql; do
        [ -f "$f" ] && mysql --default-character-set=utf8mb4 valrelio < "$f"
    done
fi
[ -f src/Workflow/Biz/biz.config ] || cp src/Workflow/Biz/biz.local.config src/Workflow/Biz/biz.config

rm -rf "$RUN"
mkdir -p "$RUN"
sed -e "s#__PORT__#$PORT#g" -e "s#__FCGI_PORT__#$FCGI_PORT#g" -e "s#__ROOT__#$SITE#g" -e "s#__RUN__#$RUN#g" conf/nginx.conf > "$RUN/nginx.conf"

PIDS=()
stop()
{
    trap - EXIT INT TERM
    for p in "${PIDS[@]}"; do kill "$p" 2>/dev/null || true; done
    wait 2>/dev/null || true
}
trap stop EXIT
trap 'exit 0' INT TERM

fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:"$FCGI_PORT" > "$RUN/fastcgi.log" 2>&1 &
PIDS+=($!)
nginx -p "$RUN" -c "$RUN/nginx.conf" &
PIDS+=($!)

# 英汉翻译服务的替身（web.config 中 EnglishChineseServiceUrl 所指的端口），已在运行时不再启动
TRANSLATOR="http://127.0.0.1:8079/webservices/EnglishChinese.asmx/Translator"
if ! curl -s -o /dev/null -d w=a "$TRANSLATOR"; then
    [ -d stubs/translator/node_modules ] || (cd stubs/translator && npm install --ignore-scripts --no-audit --no-fund)
    TRANSLATOR_PORT=8079 node stubs/translator/server.mjs > "$RUN/translator.log" 2>&1 &
    PIDS+=($!)
    for i in $(seq 60); do curl -s -o /dev/null -d w=a "$TRANSLATOR" && break; sleep 1; done
fi

echo "VALRELIO Web: http://127.0.0.1:$PORT/"
wait -n
